using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using LfsHost;
using Xunit;

// The programs share the working folder and the console, so their tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The game's side of a test: stubs/LfsHost's host on a free port, a temporary working folder
    /// holding the program's settings file, and every packet the program sends, kept in order.
    /// </summary>
    public class HostSide
    {
        public readonly Host Host;
        public readonly string Folder;
        readonly List<JsonNode> received = new List<JsonNode>();
        int mark;

        public HostSide(string settingsFile, string settings)
        {
            // Each test gets its own folder, so files left by one test are not seen by the next.
            Folder = Directory.CreateTempSubdirectory("lfs-insim-test-").FullName;
            // Port 0 lets the host take a free port; each line the program sends is stored, and
            // waiting threads are woken.
            Host = new Host(0, "BL1", line => { lock (received) { received.Add(JsonNode.Parse(line)); Monitor.PulseAll(received); } });
            Host.Start();
            File.WriteAllText(Path.Combine(Folder, settingsFile), settings.Replace("{port}", Host.Port.ToString()));
            // The program opens its files by relative path, so it must run in this folder.
            Directory.SetCurrentDirectory(Folder);
        }

        /// <summary>Starts a program as its users do; a constructor that waits on the console never returns.</summary>
        public void Start(Action program, TextReader console = null)
        {
            // An empty reader ends the console input at once instead of waiting on the test
            // runner's input.
            Console.SetIn(console ?? new StringReader(""));
            // A background thread does not keep the test process alive. An uncaught
            // InvalidOperationException on this thread would end the whole run, as any unhandled
            // exception on a thread does.
            new Thread(() => { try { program(); } catch (InvalidOperationException) { } }) { IsBackground = true }.Start();
        }

        public void Send(object packet) => Host.Type(JsonSerializer.Serialize(packet));

        public void Join(byte ucid, bool admin) => Send(new { Type = "IS_NCN", UCID = ucid, UName = "user" + ucid, PName = "Player" + ucid, Admin = admin, Total = 2 });

        /// <summary>
        /// Lines starting with ! arrive as prefixed commands, as the game sends them.
        /// </summary>
        public void Chat(byte ucid, string text) => Send(new { Type = "IS_MSO", UCID = ucid, UserType = text.StartsWith("!") ? "MSO_PREFIX" : "MSO_USER", Msg = "^7Player" + ucid + " ^7: ^8" + text });

        public void Click(byte ucid, byte id, string flags = "ISB_LMB") => Send(new { Type = "IS_BTC", UCID = ucid, ClickID = id, CFlags = flags });

        public void TypeIn(byte ucid, byte id, string text) => Send(new { Type = "IS_BTT", UCID = ucid, ClickID = id, Text = text });

        /// <summary>Only what arrives from now on counts.</summary>
        public void Mark() { lock (received) { mark = received.Count; } }

        /// <summary>The first packet since the mark of that type that matches, waiting up to 10 s.</summary>
        public JsonNode WaitFor(string type, Func<JsonNode, bool> match = null) => WaitFor(type, 1, match).Last();

        public List<JsonNode> WaitFor(string type, int count, Func<JsonNode, bool> match = null)
        {
            // Every wait is capped at 10 s, so a missing packet fails the test instead of hanging
            // it.
            DateTime end = DateTime.Now.AddSeconds(10);
            lock (received)
            {
                while (true)
                {
                    List<JsonNode> found = Since(type, match);
                    // Only the first count matches are returned, oldest first.
                    if (found.Count >= count) return found.Take(count).ToList();
                    Assert.True(DateTime.Now < end, "Not received: " + count + " x " + type);
                    // The wait gives up the lock and checks again after 100 ms even without a
                    // pulse.
                    Monitor.Wait(received, 100);
                }
            }
        }

        /// <summary>What arrived since the mark, of that type (null: all).</summary>
        public List<JsonNode> Since(string type, Func<JsonNode, bool> match = null)
        {
            // Packets before the mark are skipped; a null match takes any packet of the type.
            lock (received) { return received.Skip(mark).Where(p => (type == null || (string)p["Type"] == type) && (match == null || match(p))).ToList(); }
        }

        /// <summary>A chat line shown to that connection (255: everybody) containing the text.</summary>
        public JsonNode Message(byte ucid, string text) => WaitFor("IS_MTC", p => (int)p["UCID"] == ucid && ((string)p["Msg"]).Contains(text));

        /// <summary>A button drawn for that connection, with that text when one is given.</summary>
        public JsonNode Button(byte ucid, byte id, string text = null) => WaitFor("IS_BTN", p => (int)p["UCID"] == ucid && (int)p["ClickID"] == id && (text == null || (string)p["Text"] == text));
    }
}
