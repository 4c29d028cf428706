/*
 * Drives EvlaVex.Program as its players would, through HostSide: each test writes a settings file,
 * starts the program on its own thread, sends connection, player, car, chat and button packets,
 * and checks the packets it answers with. Start and Editor put the program into a known state
 * first, and Mark limits later checks to what arrives after that point. Car positions go in as
 * metres times 65536, and the editor reports them back scaled, so 100 m reads 1600.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>What EvlaVex does for its players, through new EvlaVex.Program() and the game's side.</summary>
    public class EvlaVexTests
    {
        /// <summary>
        /// Returns only after the program has sent its connect message, so later packets cannot
        /// arrive before it is listening.
        /// </summary>
        static HostSide Start()
        {
            // HostSide replaces {port} with the port its host really opened.
            var host = new HostSide("settings.txt", "Admin = secret\nPort = {port}\nIP = 127.0.0.1\n");
            host.Start(() => new EvlaVex.Program());
            host.WaitFor("IS_MST", p => (string)p["Msg"] == "/msg ^8EvlaVex InSim Connected");
            return host;
        }

        [Fact]
        public void StartReadsSettingsConnectsAndAsksForConnectionsAndPlayers()
        {
            HostSide host = Start();
            Assert.Equal("secret", (string)host.WaitFor("IS_ISI")["Admin"]);
            // Both requests must arrive, TINY_NCN before TINY_NPL.
            Assert.Equal(new[] { "TINY_NCN", "TINY_NPL" }, host.WaitFor("IS_TINY", 2).Select(p => (string)p["SubT"]));
        }

        /// <summary>Player 1 (PLID 3) in a car at X 100 m, Y 50 m, Z 2 m, the editor open.</summary>
        static HostSide Editor()
        {
            HostSide host = Start();
            // Connection 1 joins as an admin, which the build command needs.
            host.Join(1, true);
            host.Send(new { Type = "IS_NPL", UCID = 1, PLID = 3, PName = "Player1", CName = "XRT", Plate = "1", NumP = 1 });
            Car(host, 100);
            host.Chat(1, "build");
            // Waiting for button 239 confirms the editor is open before a test clicks anything.
            host.Button(1, 239);
            return host;
        }

        /// <summary>Player 1's car at X metres, Y 50 m, Z 2 m, heading 16384.</summary>
        static void Car(HostSide host, int x) => host.Send(new { Type = "IS_MCI", Info = new[] { new { PLID = 3, X = x * 65536, Y = 50 * 65536, Z = 2 * 65536, Heading = 16384 } } });

        /// <summary>Chooses the red cone (cones menu 3, its first object 11).</summary>
        static void ChooseCone(HostSide host)
        {
            host.Click(1, 3);
            host.Click(1, 11);
        }

        /// <summary>
        /// Takes the first object of the first matching IS_AXM since the mark.
        /// </summary>
        static JsonNode Sent(HostSide host, string action) => host.WaitFor("IS_AXM", p => (string)p["PMOAction"] == action)["Info"][0];

        [Fact]
        public void JoinGetsTheHintAndTheEditorShowsTheCar()
        {
            HostSide host = Start();
            host.Join(1, false);
            // Only the non-admin joiner is asserted to get this hint.
            host.Message(1, "› Do ^3shift + i ^8to open/close the editor");
            host.Send(new { Type = "IS_NPL", UCID = 1, PLID = 3, PName = "Player1", CName = "XRT", Plate = "1", NumP = 1 });
            host.Chat(1, "build");
            host.Button(1, 239);
            Car(host, 100);
            // The readouts trace the car: X 100 m gives 1600, Y 50 m gives 800, Z 2 m gives 8 and
            // heading 16384 gives 64.
            host.Button(1, 142, "^01600");
            host.Button(1, 143, "^0800");
            host.Button(1, 144, "^08");
            host.Button(1, 145, "^064");
            // A different player (PLID 9) leaving must not stop updates for PLID 3, so moving to
            // 200 m still redraws X as 3200.
            host.Send(new { Type = "IS_PLL", PLID = 9 });
            Car(host, 200);
            host.Button(1, 142, "^03200");
        }

        [Fact]
        public void ChatOpensAndClosesTheEditorClearsTheLayoutAndReconnects()
        {
            HostSide host = Start();
            host.Join(1, true);
            host.Chat(1, "build");
            // Opening the editor draws at least these buttons.
            foreach (byte id in new byte[] { 1, 7, 91, 92, 93, 150, 151, 239 }) host.Button(1, id);
            host.Chat(1, "build");
            // A second build closes the editor by deleting button 239.
            host.WaitFor("IS_BFN", p => (int)p["ClickID"] == 239);
            host.Mark();
            // These lines only contain the command words, and connection 2 is not an admin, so
            // none of the chats up to the next build may send anything.
            host.Chat(1, "we build it later");
            host.Chat(1, "no reinit now");
            host.Chat(1, "type !axclear to clear it");
            host.Join(2, false);
            host.Chat(2, "!axclear");
            host.Chat(2, "reinit");
            host.Chat(1, "build");
            host.Button(1, 239);
            host.Join(3, false);
            host.Message(3, "shift + i");
            // The build after the mark reopens the editor, so no 239 deletion is expected either.
            Assert.Empty(host.Since("IS_MST"));
            Assert.Empty(host.Since("IS_BFN", p => (int)p["ClickID"] == 239));
            // Clicking 239 closes the editor, like typing build.
            host.Click(1, 239);
            host.WaitFor("IS_BFN", p => (int)p["ClickID"] == 239);
            host.Chat(1, "!axclear");
            host.WaitFor("IS_MST", p => (string)p["Msg"] == "/axclear");

            host.Mark();
            host.Chat(1, "reinit");
            // Reinit deletes 240 distinct button IDs, then reconnects and greets again.
            Assert.Equal(240, host.WaitFor("IS_BFN", 240).Select(p => (int)p["ClickID"]).Distinct().Count());
            host.WaitFor("IS_ISI");
            host.WaitFor("IS_MST", p => (string)p["Msg"] == "/msg ^8EvlaVex InSim Connected");
            host.Mark();
            host.Chat(1, "!axclear");
            host.WaitFor("IS_MST", p => (string)p["Msg"] == "/axclear");
            // The pause gives any duplicate /axclear time to arrive before counting exactly one.
            Thread.Sleep(500);
            Assert.Single(host.Since("IS_MST", p => (string)p["Msg"] == "/axclear"));
        }

        [Fact]
        public void AddPlacesTheChosenObjectBesideTheCarAndDelTakesItAway()
        {
            HostSide host = Editor();
            ChooseCone(host);
            host.Click(1, 150);
            JsonNode cone = Sent(host, "PMO_ADD_OBJECTS");
            // The cone sits at the car's X, 6 units beyond its Y (806), at its height and heading,
            // with object index 20.
            Assert.Equal((1600, 806, 8, 64, 20), ((int)cone["X"], (int)cone["Y"], (int)cone["Zchar"], (int)cone["Heading"], (int)cone["Index"]));
            host.Button(1, 159, "^71/50");
            host.Click(1, 151);
            // Del removes exactly the object just added.
            Assert.True(JsonNode.DeepEquals(cone, Sent(host, "PMO_DEL_OBJECTS")));
            host.Button(1, 159, "^70/50");

            host.Mark();
            host.Click(1, 151);
            // Deleting with nothing added gives only this error.
            host.Message(1, "^7Error. You can't Delete any Objects because you haven't Added any yet.");
            host.Click(1, 7);
            // Object 16 of menu 7 cannot be added, so neither action sends IS_AXM or redraws the
            // counter.
            host.Click(1, 16);
            host.Click(1, 150);
            host.Message(1, "^7Route Checkers & Start Position cannot be added at the moment.");
            Assert.Empty(host.Since("IS_AXM"));
            Assert.Empty(host.Since("IS_BTN", p => (int)p["ClickID"] == 159));

            host.Click(1, 5);
            host.Click(1, 25);
            // The 51st click hits the cap of 50 and sends nothing.
            for (int i = 0; i < 51; i++) host.Click(1, 150);
            host.Message(1, "^7Error. You can't add more Objects. Maximum reached (^350^7).");
            List<JsonNode> added = host.Since("IS_AXM");
            // Menu 5's object 25 has index 84.
            Assert.Equal((50, 84), (added.Count, (int)added[0]["Info"][0]["Index"]));
        }

        [Fact]
        public void DelAfterReopeningTheEditorTakesTheLastObject()
        {
            HostSide host = Editor();
            ChooseCone(host);
            host.Click(1, 150);
            host.Button(1, 159, "^71/50");
            host.Chat(1, "build");
            host.WaitFor("IS_BFN", p => (int)p["ClickID"] == 239);
            // The car moves while the editor is closed, so the next add lands at X 3200.
            Car(host, 200);
            host.Mark();
            host.Chat(1, "build");
            host.Button(1, 239);
            host.Click(1, 150);
            host.Button(1, 159, "^72/50");
            host.Click(1, 151);
            host.Click(1, 151);
            // Deletion runs newest first: 3200, then the 1600 added before reopening.
            Assert.Equal(new[] { 3200, 1600 }, host.WaitFor("IS_AXM", 2, p => (string)p["PMOAction"] == "PMO_DEL_OBJECTS").Select(p => (int)p["Info"][0]["X"]));
        }

        [Fact]
        public void PatternsAreAddedWithTheirTypedValuesAndDeletedAtOnce()
        {
            HostSide host = Editor();
            ChooseCone(host);
            host.Click(1, 1);
            host.Click(1, 11);
            host.TypeIn(1, 32, "5");
            host.Button(1, 32, "^0Objects: 5");
            host.Mark();
            host.Click(1, 41);
            // Five objects are placed 10 units apart, Y falling from 800.
            Assert.Equal(new[] { 800, 790, 780, 770, 760 }, host.WaitFor("IS_AXM", 5).Select(p => (int)p["Info"][0]["Y"]));

            host.Click(1, 11);
            host.TypeIn(1, 32, "3");
            host.Click(1, 13);
            host.TypeIn(1, 32, "2");
            host.Button(1, 33, "^0Objects: 8");
            host.Mark();
            host.Click(1, 41);
            // Three and two give a square of eight, three per side with shared corners, walked
            // from (1610, 750) around back to (1610, 760).
            Assert.Equal(new[] { (1610, 750), (1620, 750), (1630, 750), (1630, 760), (1630, 770), (1620, 770), (1610, 770), (1610, 760) },
                host.WaitFor("IS_AXM", 8).Select(p => ((int)p["Info"][0]["X"], (int)p["Info"][0]["Y"])));
            host.Click(1, 14);
            host.TypeIn(1, 31, "90");
            host.Button(1, 34, "^0Objects: 4");
            host.Mark();
            // Changing the typed value from 90 to 0 leaves the count at 4.
            host.TypeIn(1, 31, "0");
            host.Button(1, 34, "^0Objects: 4");
            host.Mark();
            host.Click(1, 41);
            // Each of the four objects gets Zchar 127.
            Assert.All(host.WaitFor("IS_AXM", 4), p => Assert.Equal(127, (int)p["Info"][0]["Zchar"]));

            host.Mark();
            host.Click(1, 42);
            // 5 + 8 + 4 = 17 pattern objects go in a single delete.
            host.Message(1, "^7All 17 PatternObjects were deleted.");
            Assert.Equal(17, host.Since("IS_AXM", p => (string)p["PMOAction"] == "PMO_DEL_OBJECTS").Count);
        }
    }
}
