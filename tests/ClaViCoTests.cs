/*
 * Runs ClaViCo against a simulated game host on track BL1 and checks its answers packet by packet.
 * It covers start-up from SETTINGS.txt, following connections and players, admin-only commands,
 * reinit, and the build editor's placing, deleting, limits and marshall radius. Start writes the
 * settings and runs an optional before step ahead of ClaViCo's start, then waits for TINY_SST.
 * Editor builds on Start with an admin in a car and the editor open. The helpers Car, Sent, Text
 * and AddFirst are reused by the file tests through a static import. Clicks use ClaViCo's button
 * IDs: 1 to 7 for the menus, 11 upward for a menu's items, 86 to close, 88 for del and 89 for add.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Tests
{
    /// <summary>What ClaViCo does for its players, through new ClaViCo() and the game's side (track BL1).</summary>
    public class ClaViCoTests
    {
        internal static HostSide Start(TextReader console = null, Action before = null)
        {
            var host = new HostSide("SETTINGS.txt", "/admin=pass\n/port={port}\n/host=127.0.0.1\n/interval=100\n/affix=!\n");
            // Files made by the before step are already in place when ClaViCo starts and reads its
            // folders.
            before?.Invoke();
            host.Start(() => new ClaViCo.ClaViCo(), console);
            // TINY_SST is the later of the two start-up requests (ISM comes first, as the start
            // test checks), so past this point ClaViCo has finished connecting.
            host.WaitFor("IS_TINY", p => (string)p["SubT"] == "TINY_SST");
            return host;
        }

        /// <summary>Admin 1 in a car at X 100 m, Y 50 m, heading 16384 (object heading 0), editor open:
        /// the build point is 100 (6.25 m) from the car, at X 1600, Y 700 in 1/16 m.</summary>
        internal static HostSide Editor()
        {
            HostSide host = Start();
            host.Join(1, true);
            host.Send(new { Type = "IS_NPL", UCID = 1, PLID = 1, PName = "Player1", CName = "XRT", Plate = "1", NumP = 1 });
            // Car 100, 50 gives X 6553600 and Y 3276800 in 1/65536 m, which is 1600 and 800 in
            // 1/16 m. The build point's Y of 700 is 100 below the car.
            Car(host, 100, 50);
            host.Chat(1, "!build");
            host.Button(1, 89);
            return host;
        }

        /// <summary>
        /// Metres are multiplied by 65536, the position unit of IS_MCI, and only PLID 1 is ever
        /// moved.
        /// </summary>
        internal static void Car(HostSide host, int x, int y) => host.Send(new { Type = "IS_MCI", Info = new[] { new { PLID = 1, X = x * 65536, Y = y * 65536, Z = 0, Heading = 16384 } } });

        /// <summary>A layout edit from the game: objects in a row from X, at Y 0.</summary>
        internal static void Layout(HostSide host, string action, int count, int x = 0, int index = 20, int flags = 0, int pmoFlags = 0) =>
            host.Send(new { Type = "IS_AXM", UCID = 1, PMOAction = action, PMOFlags = pmoFlags, Info = Enumerable.Range(x, count).Select(i => new { X = i, Y = 0, Zchar = 0, Heading = 0, Index = index, Flags = flags }) });

        /// <summary>
        /// Returns the IS_AXM carrying the given PMOAction. Callers put Mark first so that an
        /// earlier packet with the same action can't match.
        /// </summary>
        internal static JsonNode Sent(HostSide host, string action) => host.WaitFor("IS_AXM", p => (string)p["PMOAction"] == action);

        internal static string Text(JsonNode button) => (string)button["Text"];

        /// <summary>Chooses the first object of a menu (1-7) and clicks add.</summary>
        internal static JsonNode AddFirst(HostSide host, byte menu, string flags = "ISB_LMB")
        {
            // The menu is chosen first and 11 then picks its first item. Mark goes after both
            // clicks, so Sent sees only the add's packet.
            host.Click(1, menu);
            host.Click(1, 11);
            host.Mark();
            // With ISB_RMB the add places 10 objects instead of one, as the del test shows.
            host.Click(1, 89, flags);
            return Sent(host, "PMO_ADD_OBJECTS");
        }

        [Fact]
        public void StartConnectsWithItsSettingsAndTakesTheTrackName()
        {
            var output = new StringWriter();
            // Console output is captured so the end of the test can check that no connection error
            // was printed.
            Console.SetOut(output);
            HostSide host = Start(new StringReader("Hello players\n"), () =>
            {
                Directory.CreateDirectory("layouts");
                // Only the BL1_ file should reach the list, because the game's track is BL1 and
                // AS1_Other belongs to another track.
                File.WriteAllText("layouts/BL1_Demo.txt", "X1 Y2 Z0 H0 I20 F0\n");
                File.WriteAllText("layouts/AS1_Other.txt", "X1 Y2 Z0 H0 I20 F0\n");
            });
            JsonNode isi = host.WaitFor("IS_ISI");
            // Prefix comes from /affix=!, while IName is ClaViCo's own and not read from the
            // settings.
            Assert.Equal(("pass", "!", "ClaViCo"), ((string)isi["Admin"], (string)isi["Prefix"], (string)isi["IName"]));
            Assert.Equal(new[] { "TINY_ISM", "TINY_SST" }, host.WaitFor("IS_TINY", 2).Select(p => (string)p["SubT"]));
            // A console line is broadcast to everyone, UCID 255, in green ^2.
            host.Message(255, "^2Hello players");
            // errors.txt and patterns/ are made at start even with nothing to log.
            Assert.True(File.Exists("errors.txt") && Directory.Exists("patterns"));

            host.Join(1, true);
            host.Chat(1, "!l");
            // The list shows the layout's name without its BL1_ prefix at 110 and its object
            // count, 1, at 111.
            host.Button(1, 110, "^0Demo");
            host.Button(1, 111, "^01");
            Assert.Empty(host.Since("IS_BTN", p => Text(p).Contains("Other")));
            // the console's input has ended, which is no connection error
            Assert.DoesNotContain("could not connect", output.ToString());
        }

        [Fact]
        public void ConnectionsAndPlayersAreFollowed()
        {
            HostSide host = Start();
            host.Join(1, true);
            host.Send(new { Type = "IS_NPL", UCID = 1, PLID = 7, PName = "Player1", CName = "XRT", Plate = "1", NumP = 1 });
            // ClaViCo answers the new player with an IS_BFN for button 238. It then redraws the
            // button in ^3 after IS_PLP and in ^6 after IS_PLL.
            host.WaitFor("IS_BFN", p => (int)p["ClickID"] == 238);
            host.Send(new { Type = "IS_PLP", PLID = 7 });
            host.Button(1, 238, "^3ClaViCo ^8by lanvavel");
            host.Mark();
            host.Send(new { Type = "IS_PLL", PLID = 7 });
            host.Button(1, 238, "^6ClaViCo ^8by lanvavel");

            host.Send(new { Type = "IS_NPL", UCID = 1, PLID = 8, PName = "Player1", CName = "XRT", Plate = "1", NumP = 1 });
            // Each of these packets must be taken without an error entry, which the empty
            // errors.txt below confirms.
            foreach (object packet in new object[] {
                new { Type = "IS_CON", A = new { PLID = 8 }, B = new { PLID = 8 } }, new { Type = "IS_CPR", UCID = 1, PName = "P", Plate = "2" },
                new { Type = "IS_CRS", PLID = 8 }, new { Type = "IS_LAP", PLID = 8, LapsDone = 1 }, new { Type = "IS_PEN", PLID = 8, NewPen = 1 },
                new { Type = "IS_PIT", PLID = 8 }, new { Type = "IS_PLA", PLID = 8 }, new { Type = "IS_PSF", PLID = 8 },
                new { Type = "IS_VTN", UCID = 1, Action = "VOTE_END" }, new { Type = "IS_ACR" } })
            {
                host.Send(packet);
            }
            host.Chat(1, "!help");
            // Waiting for this help line gives ClaViCo time to handle every packet sent before the
            // chat.
            host.Message(1, "!reinit");
            Assert.Equal("", File.ReadAllText("errors.txt"));

            // After IS_CNL, connection 1 is unknown, so its !help gets no answer. The message is
            // instead logged as the single line of errors.txt: the date and time in the dd/MM/yyyy
            // HH:mm:ss form of Methods.WriteLog, then MSO.
            host.Send(new { Type = "IS_CNL", UCID = 1, Total = 1 });
            host.Mark();
            host.Chat(1, "!help");
            // Connection 2 joins and asks for help after that, which shows ClaViCo still answers
            // others.
            host.Join(2, true);
            host.Chat(2, "!help");
            host.Message(2, "!reinit");
            Assert.Empty(host.Since("IS_MTC", p => (int)p["UCID"] == 1));
            Assert.Matches(@"^\d\d/\d\d/\d{4} \d\d:\d\d:\d\d MSO$", File.ReadAllLines("errors.txt").Single());
        }

        [Fact]
        public void AdminCommandsAnswerAdminsOnly()
        {
            HostSide host = Start();
            host.Join(1, true);
            // Connection 2 joins without admin rights, while 1 and 3 are admins.
            host.Join(2, false);
            host.Join(3, true);
            host.Chat(2, "!help");
            host.Chat(2, "!ac not for admins");
            host.Chat(1, "!help");
            host.Chat(1, "!nonsense");
            // The test waits for twenty ^7! help lines to reach 1. By then, 2's earlier commands
            // have had their chance to be answered.
            host.WaitFor("IS_MTC", 20, p => (int)p["UCID"] == 1 && ((string)p["Msg"]).StartsWith("^7!"));
            // !ac sends its text to every admin, here 3 and the sender 1, but never to 2.
            host.Chat(1, "!ac Mac meets you at the pits!");
            host.Message(3, "^7Mac meets you at the pits!");
            host.Message(1, "^7Mac meets you at the pits!");
            Assert.Empty(host.Since("IS_MTC", p => (int)p["UCID"] == 2 || ((string)p["Msg"]).Contains("not for admins")));
        }

        [Fact]
        public void ReinitConnectsAgain()
        {
            var console = new AnonymousPipeServerStream(PipeDirection.Out);
            // An anonymous pipe keeps the console input open, unlike a StringReader, so a line can
            // still be written after the reinit.
            HostSide host = Start(new StreamReader(new AnonymousPipeClientStream(PipeDirection.In, console.ClientSafePipeHandle)));
            host.Join(1, true);
            host.Mark();
            host.Chat(1, "!reinit");
            // A new IS_ISI and start-up requests after the mark show that !reinit connected again.
            host.WaitFor("IS_ISI");
            host.WaitFor("IS_TINY", p => (string)p["SubT"] == "TINY_SST");
            // the console line waits out the second in which ClaViCo keeps quiet after a reinit
            System.Threading.Thread.Sleep(1100);
            new StreamWriter(console) { AutoFlush = true }.WriteLine("Back again");
            host.Message(255, "^2Back again");
        }

        [Fact]
        public void EditorAddsTheChosenObjectAtTheBuildPointAndCloses()
        {
            HostSide host = Editor();
            Assert.Equal(new[] { "^0patterns", "^0chalk", "^0cones", "^0tyres", "^0markers", "^7objects", "^0marshall" },
                Enumerable.Range(1, 7).Select(id => Text(host.Button(1, (byte)id))));
            host.Button(1, 89, "^2Add ^8(0)");
            host.Mark();
            host.Click(1, 3);
            host.Button(1, 11, "^0Cone Red");
            JsonNode cone = AddFirst(host, 3)["Info"][0];
            // The build point is X 1600, Y 700. The cone lands 6 short in X at 1594, with index 20
            // for Cone Red.
            Assert.Equal((1594, 700, 20), ((int)cone["X"], (int)cone["Y"], (int)cone["Index"]));
            host.Button(1, 89, "^2Add ^8(1)");

            host.Mark();
            // Clicking 86 closes the editor, which clears the player's buttons with BFN_CLEAR;
            // !build then opens it again.
            host.Click(1, 86);
            host.WaitFor("IS_BFN", p => (string)p["SubT"] == "BFN_CLEAR");
            host.Mark();
            host.Chat(1, "!build");
            host.Button(1, 89);
        }

        [Fact]
        public void BuildPointShiftIAndNoObjectSelected()
        {
            HostSide host = Editor();
            // The car moves to 200 m, 100 m, and !bp takes the build point from there: 3200, then
            // 1600 less 100 in Y. The first cone lands 6 short at 3194, 1500, as in the editor
            // test.
            Car(host, 200, 100);
            host.Mark();
            host.Chat(1, "!bp");
            host.Message(1, "Buildpoint defined");
            JsonNode cone = AddFirst(host, 3)["Info"][0];
            Assert.Equal((3194, 1500), ((int)cone["X"], (int)cone["Y"]));

            // Choosing the marshall menu and then the patterns menu leaves no object chosen, so
            // add is refused.
            host.Click(1, 7);
            host.Click(1, 1);
            host.Mark();
            host.Click(1, 89);
            host.Message(1, "No object type is selected");

            // A BFN_USER_CLEAR from the game, the player pressing SHIFT+I, gets a message, and the
            // editor is reopened with !build.
            host.Send(new { Type = "IS_BFN", UCID = 1, SubT = "BFN_USER_CLEAR" });
            host.Message(1, "SHIFT + I : ^8InSim buttons cleared");
            host.Chat(1, "!build");
            host.Button(1, 89);
            host.Mark();
            // !dop resets the object parameters, and button 64 then reads x32.
            host.Chat(1, "!dop");
            host.Message(1, "Default Objects Parameters loaded");
            host.Button(1, 64, "^0x32");
        }

        [Fact]
        public void DelTakesTheLastObjectOrTheDelCounter()
        {
            HostSide host = Editor();
            Assert.Equal(10, AddFirst(host, 3, "ISB_RMB")["Info"].AsArray().Count);
            host.Mark();
            // A plain click on del removes one object, the last one added.
            host.Click(1, 88);
            Assert.Single(Sent(host, "PMO_DEL_OBJECTS")["Info"].AsArray());
            host.Mark();
            // A right-click on del then takes all nine objects still counted, and add reads 0
            // again.
            host.Click(1, 88, "ISB_RMB");
            Assert.Equal(9, Sent(host, "PMO_DEL_OBJECTS")["Info"].AsArray().Count);
            host.Button(1, 89, "^2Add ^8(0)");
        }

        [Fact]
        public void CanAddKeepsTheObjectAndMarshallLimits()
        {
            HostSide host = Editor();
            // Loads 899 index-20 objects in 15 packets: 14 of 60, then a last one of 59 at i 840,
            // since 840 + 60 > 899.
            for (int i = 0; i < 899; i += 60) Layout(host, "PMO_LOADING_FILE", i + 60 > 899 ? 899 - i : 60, i);
            // Then 120 more with index 255 and flags 4 are loaded at X 1000 to 1119.
            for (int i = 0; i < 120; i += 60) Layout(host, "PMO_LOADING_FILE", 60, 1000 + i, 255, 4);
            // The cone is accepted, so the 120 index-255 objects don't count against the 900 that
            // button 10 shows. That cone brings the count to 900, and the next add is refused.
            AddFirst(host, 3);
            host.Mark();
            host.Click(1, 89);
            host.Message(1, "Not possible : exceeds max amount of objects");

            // Marshall item 12 is refused with the same message, and neither refusal sends an
            // IS_AXM.
            host.Click(1, 7);
            host.Click(1, 12);
            host.Mark();
            host.Click(1, 89);
            host.Message(1, "Not possible : exceeds max amount of objects");
            Assert.Empty(host.Since("IS_AXM"));
        }

        [Fact]
        public void OnlyOneStartFinishAndCheckpointEach()
        {
            HostSide host = Editor();
            // The game adds an index-0 object with flags 128 and another with flags 132, before
            // the marshall menu is opened.
            Layout(host, "PMO_ADD_OBJECTS", 1, 0, 0, 128);
            Layout(host, "PMO_ADD_OBJECTS", 1, 10, 0, 132);
            host.Click(1, 7);
            // Items 11 and 17 are each refused as already added. The last test links flags 128 to
            // item 11's START_POSITION.
            foreach (byte flag in new byte[] { 11, 17 })
            {
                host.Click(1, flag);
                host.Mark();
                host.Click(1, 89);
                host.Message(1, "has already been added");
            }
            // Item 18 is still free and goes out with flags 133.
            host.Click(1, 18);
            host.Mark();
            host.Click(1, 89);
            Assert.Equal(133, (int)Sent(host, "PMO_ADD_OBJECTS")["Info"][0]["Flags"]);
        }

        [Fact]
        public void MarshallRadiusFollowsTheFlagWithinItsBounds()
        {
            HostSide host = Editor();
            host.Click(1, 7);
            // Traced: item 12 starts the radius at 2. 23 raises it by 2 on a left click and by 8
            // on a right click (2 to 4 to 12), and 21 with a right click lowers it by 8 (12 to 4).
            // After 17 resets it to 2, 21 with a left click holds it at 2. Item 14 sets 0, from
            // which 23 gives 2.
            foreach (var (click, flags, radius) in new (byte, string, string)[] {
                (12, "ISB_LMB", "^02m"), (23, "ISB_LMB", "^04m"), (23, "ISB_RMB", "^012m"), (21, "ISB_RMB", "^04m"),
                (17, "ISB_LMB", "^02m"), (21, "ISB_LMB", "^02m"), (23, "ISB_LMB", "^04m"),
                (14, "ISB_LMB", "^00m"), (23, "ISB_LMB", "^02m") })
            {
                host.Mark();
                host.Click(1, click, flags);
                host.Button(1, 22, radius);
            }
        }

        [Fact]
        public void LayoutEditsFromTheGameAreCounted()
        {
            HostSide host = Editor();
            host.Mark();
            // Two objects from the game raise add's count to 2 and button 10 to 2/900.
            Layout(host, "PMO_ADD_OBJECTS", 2);
            host.Button(1, 89, "^2Add ^8(2)");
            host.Button(1, 10, "^02/900");
            host.Mark();
            host.Send(new { Type = "IS_AXM", PMOAction = "PMO_CLEAR_ALL" });
            host.Button(1, 89, "^2Add ^8(0)");

            // After 87 is clicked, one object added by the game shows as 1/900 on button 10.
            host.Click(1, 87);
            Layout(host, "PMO_ADD_OBJECTS", 1);
            host.Button(1, 10, "^01/900");
            host.Mark();
            // A delete from the game lowers the count again.
            Layout(host, "PMO_DEL_OBJECTS", 1);
            host.Button(1, 89, "^2Add ^8(0)");
            host.Mark();
            // A file load brings one index-0 object with flags 128 and three index-20 ones. The
            // last packet carries PMOFlags 1, LFS's mark for the end of a layout file. Add then
            // counts 4, and 87 is redrawn with ISB_C1 first in its style.
            Layout(host, "PMO_LOADING_FILE", 1, 10, 0, 128);
            Layout(host, "PMO_LOADING_FILE", 3, 0, 20, 0, 1);
            host.Button(1, 89, "^2Add ^8(4)");
            host.WaitFor("IS_BTN", p => (int)p["ClickID"] == 87 && ((string)p["BStyle"]).StartsWith("ISB_C1"));
            // The loaded flags-128 object makes item 11 refused as START_POSITION.
            host.Click(1, 7);
            host.Click(1, 11);
            host.Click(1, 89);
            host.Message(1, "Not possible : START_POSITION has already been added");
        }
    }
}
