// Stand-in for the InSim.NET library (namespace InSimDotNet), which no registry here serves.
// A small working replacement written from the programs' calls: it connects over TCP and speaks
// one packet a line as JSON, {"Type":"IS_XXX", ...members}, enums by name (see stubs/LfsHost).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using InSimDotNet.Packets;

namespace InSimDotNet
{
    public delegate void PacketHandler<T>(InSim insim, T packet);

    public enum DisconnectReason { Request, Closed }

    public class DisconnectedEventArgs : EventArgs
    {
        public DisconnectReason Reason { get; set; }
    }

    public class InSimErrorEventArgs : EventArgs
    {
        public Exception Exception { get; set; }
    }

    public class InSimSettings
    {
        public string Host { get; set; }
        public int Port { get; set; }
        public string Admin { get; set; }
        public string IName { get; set; }
        public char Prefix { get; set; }
        public int Interval { get; set; }
        public InSimFlags Flags { get; set; }
    }

    public class InSim
    {
        static readonly JsonSerializerOptions Json = new JsonSerializerOptions { Converters = { new JsonStringEnumConverter() }, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        readonly List<KeyValuePair<Delegate, Action<InSim, Packet>>> handlers = new List<KeyValuePair<Delegate, Action<InSim, Packet>>>();
        TcpClient client;
        StreamWriter writer;
        bool requested;

        public event EventHandler<DisconnectedEventArgs> Disconnected;
        public event EventHandler<InSimErrorEventArgs> InSimError;

        public void Bind<T>(PacketHandler<T> handler) where T : Packet
        {
            lock (handlers) { handlers.Add(new KeyValuePair<Delegate, Action<InSim, Packet>>(handler, (i, p) => { if (p is T t) handler(i, t); })); }
        }

        public void Unbind<T>(PacketHandler<T> handler) where T : Packet
        {
            lock (handlers) { handlers.RemoveAll(h => h.Key.Equals(handler)); }
        }

        /// <summary>Connects to Host:Port, sends IS_ISI and starts receiving.</summary>
        public void Initialize(InSimSettings settings)
        {
            requested = false;
            client = new TcpClient(settings.Host, settings.Port);
            writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
            Send(new IS_ISI { Admin = settings.Admin, IName = settings.IName, Prefix = settings.Prefix, Interval = settings.Interval, Flags = settings.Flags });
            var reader = new StreamReader(client.GetStream());
            new Thread(() => Receive(reader)) { IsBackground = true, Name = "InSim " + settings.IName }.Start();
        }

        public void Send(Packet packet)
        {
            string line = JsonSerializer.Serialize(packet, packet.GetType(), Json);
            lock (client) { writer.WriteLine(line); }
        }

        /// <summary>Sends a chat line or a host command such as "/axclear".</summary>
        public void Send(string message)
        {
            Send(new IS_MST { Msg = message });
        }

        public void Disconnect()
        {
            requested = true;
            client.Close();
            Disconnected?.Invoke(this, new DisconnectedEventArgs { Reason = DisconnectReason.Request });
        }

        void Receive(StreamReader reader)
        {
            while (true)
            {
                string line;
                try { line = reader.ReadLine(); } catch (IOException) { line = null; } catch (ObjectDisposedException) { line = null; }
                if (line == null) break;
                try
                {
                    Packet packet = Parse(line);
                    List<KeyValuePair<Delegate, Action<InSim, Packet>>> bound;
                    lock (handlers) { bound = new List<KeyValuePair<Delegate, Action<InSim, Packet>>>(handlers); }
                    foreach (var handler in bound) handler.Value(this, packet);
                }
                catch (Exception e) { RaiseError(e); }
            }
            if (requested) return;
            try { Disconnected?.Invoke(this, new DisconnectedEventArgs { Reason = DisconnectReason.Closed }); }
            catch (Exception e) { RaiseError(e); }
        }

        void RaiseError(Exception e)
        {
            InSimError?.Invoke(this, new InSimErrorEventArgs { Exception = e });
        }

        static Packet Parse(string line)
        {
            string type = JsonDocument.Parse(line).RootElement.GetProperty("Type").GetString();
            Type packetType = typeof(Packet).Assembly.GetType("InSimDotNet.Packets." + type) ?? throw new InvalidDataException("Unknown packet: " + line);
            return (Packet)JsonSerializer.Deserialize(line, packetType, Json);
        }
    }
}
