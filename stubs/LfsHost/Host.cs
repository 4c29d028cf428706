// Stand-in for Live for Speed's dedicated server (the host), which can't be had here: it is not
// rebuilt, it only answers what the InSim programs ask and keeps a layout's object list. It speaks
// the line protocol of stubs/InSimDotNet, one JSON packet a line, on 127.0.0.1.
// Usage: LfsHost [port, default 29999] [track, default BL1]; every packet a program sends is
// printed, and every JSON line typed on standard input goes to the programs, as the game would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace LfsHost
{
    public class Host
    {
        readonly TcpListener listener;
        readonly string track;
        readonly Action<string> print;
        readonly List<StreamWriter> programs = new List<StreamWriter>();
        readonly Dictionary<int, string> connections = new Dictionary<int, string>();
        readonly Dictionary<int, JsonNode> players = new Dictionary<int, JsonNode>();
        readonly List<JsonNode> objects = new List<JsonNode>();

        public Host(int port, string track, Action<string> print)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            this.track = track;
            this.print = print;
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public int ObjectCount { get { lock (programs) { return objects.Count; } } }

        public static void Main(string[] args)
        {
            var host = new Host(args.Length > 0 ? int.Parse(args[0]) : 29999, args.Length > 1 ? args[1] : "BL1", Console.WriteLine);
            host.Start();
            Console.WriteLine("LfsHost listening on 127.0.0.1:" + host.Port + ", track " + host.track);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() != "") host.Type(line);
            }
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>A line typed on the host: a player's join, chat, click, car position or editor change.</summary>
        public void Type(string line)
        {
            try
            {
                JsonNode packet = JsonNode.Parse(line);
                lock (programs)
                {
                    int ucid = (int?)packet["UCID"] ?? 0;
                    switch ((string)packet["Type"])
                    {
                        case "IS_NCN": connections[ucid] = packet.ToJsonString(); break;
                        case "IS_CNL":
                            connections.Remove(ucid);
                            foreach (var player in players.Where(p => (int)p.Value["UCID"] == ucid).ToList()) players.Remove(player.Key);
                            break;
                        case "IS_NPL": players[(int)packet["PLID"]] = packet; break;
                        case "IS_PLL": players.Remove((int)packet["PLID"]); break;
                        case "IS_AXM": Apply(packet); break;
                    }
                    SendAll(packet.ToJsonString());
                }
            }
            catch (Exception e)
            {
                print("Not a packet: " + line + " (" + e.Message + ")");
            }
        }

        void Serve(TcpClient client)
        {
            var reader = new StreamReader(client.GetStream());
            var writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
            lock (programs) { programs.Add(writer); }
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    lock (programs) { Answer(JsonNode.Parse(line), writer); }
                    print(line);
                }
            }
            catch (IOException) { }
            lock (programs) { programs.Remove(writer); }
            client.Close();
        }

        void Answer(JsonNode packet, StreamWriter program)
        {
            switch ((string)packet["Type"] + " " + (string)packet["SubT"])
            {
                case "IS_ISI ":
                    // Every IS_ISI gets this fixed IS_VER here, whatever its ReqI, where the game
                    // answers only when ReqI is nonzero and reports its own version.
                    program.WriteLine("{\"Type\":\"IS_VER\",\"Version\":\"0.7F\",\"Product\":\"S3\",\"InSimVer\":9}");
                    break;
                case "IS_TINY TINY_ISM":
                    program.WriteLine("{\"Type\":\"IS_ISM\",\"Host\":\"Host\",\"HName\":\"LfsHost\"}");
                    break;
                case "IS_TINY TINY_SST":
                    // This IS_STA carries only NumP and Track, where the game fills in its whole
                    // state, such as the view, race progress and flags.
                    program.WriteLine(JsonSerializer.Serialize(new { Type = "IS_STA", NumP = players.Count, Track = track }));
                    break;
                case "IS_TINY TINY_AXI":
                    // LName is always empty in this stub, where the game gives the name of the
                    // loaded layout.
                    program.WriteLine(JsonSerializer.Serialize(new { Type = "IS_AXI", NumO = objects.Count, LName = "" }));
                    break;
                case "IS_TINY TINY_NCN":
                    foreach (string ncn in connections.Values) program.WriteLine(ncn);
                    break;
                case "IS_TINY TINY_NPL":
                    foreach (JsonNode npl in players.Values) program.WriteLine(npl.ToJsonString());
                    break;
                case "IS_AXM ":
                    // the game reports each layout edit back, with UCID 0 for an InSim program's own
                    Apply(packet);
                    packet["UCID"] = 0;
                    SendAll(packet.ToJsonString());
                    break;
                case "IS_MST ":
                    if ((string)packet["Msg"] == "/axclear")
                    {
                        objects.Clear();
                        SendAll("{\"Type\":\"IS_AXM\",\"PMOAction\":\"PMO_CLEAR_ALL\"}");
                    }
                    break;
            }
        }

        void Apply(JsonNode axm)
        {
            JsonArray info = axm["Info"] as JsonArray ?? new JsonArray();
            switch ((string)axm["PMOAction"])
            {
                case "PMO_LOADING_FILE":
                case "PMO_ADD_OBJECTS":
                    objects.AddRange(info.Select(o => o.DeepClone()));
                    break;
                case "PMO_DEL_OBJECTS":
                    foreach (JsonNode o in info)
                    {
                        JsonNode found = objects.FirstOrDefault(x => JsonNode.DeepEquals(x, o));
                        if (found != null) objects.Remove(found);
                    }
                    break;
                case "PMO_CLEAR_ALL":
                    objects.Clear();
                    break;
            }
        }

        void SendAll(string line)
        {
            foreach (StreamWriter program in programs.ToList())
            {
                try { program.WriteLine(line); } catch (IOException) { programs.Remove(program); } catch (ObjectDisposedException) { programs.Remove(program); }
            }
        }
    }
}
