/*
 * Drives ClaViCo through the game's side to check what it writes to and reads from patterns/ and
 * layouts/. The first test saves a pattern from the objects just added, lists it by group and
 * places it with a shift-click. The second saves a layout from the game's edits, loads and removes
 * it in packets, then renames and deletes it. The third sorts and scrolls a list of 25 layouts.
 * Each test starts from Editor() or Start() in ClaViCoTests, and the files it checks are named
 * GROUP_Name.txt and BL1_Name.txt. Most steps put Mark ahead of an action, so the waits and Since
 * that follow it see only what that action caused.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;
using static Tests.ClaViCoTests;

namespace Tests
{
    /// <summary>ClaViCo's pattern and layout files, under patterns/ and layouts/ of its working folder.</summary>
    public class ClaViCoFileTests
    {
        [Fact]
        public void SavedPatternIsListedAndPlaced()
        {
            HostSide host = Editor();
            // AddFirst puts one Cone Red at X 1594, which is 6 short of the build point's 1600.
            // The click on 89 adds a second one, and the saved file shows it at 1588, so each add
            // steps 6 further in X.
            AddFirst(host, 3);
            host.Mark();
            host.Click(1, 89);
            Sent(host, "PMO_ADD_OBJECTS");
            // Saving 3 when only 2 objects were added is refused. A count that is not a number is
            // also refused, with the same "exceeds 30" wording.
            host.Chat(1, "!spo 3 Line1 Cones");
            host.Message(1, "Error. Amount (3) exceeds 30 or exceeds amount of objects added (2)");
            host.Chat(1, "!spo x Line1 Cones");
            host.Message(1, "Error. Amount (x) exceeds 30");
            host.Chat(1, "!spo 2 Line1 Cones");
            // The group typed as Cones is stored upper case as the file's prefix. Each object is
            // one line giving its X, Y, Z, heading, index and flags.
            host.Message(1, "Your pattern Line1 was saved to database (2 objects) in group CONES");
            Assert.Equal(new[] { "X1594 Y700 Z0 H0 I20 F0", "X1588 Y700 Z0 H0 I20 F0" }, File.ReadAllLines("patterns/CONES_Line1.txt"));
            host.Chat(1, "!spo 2 Line1 Cones");
            host.Message(1, "Error. The Line1 pattern already exists.");

            // Menu 1 lists groups, then patterns. With one group, CONES sits at 13 with its
            // pattern count in brackets, and Line1 sits at 14 with its object count, ^8 until it
            // is chosen and ^7 after.
            host.Click(1, 1);
            host.Button(1, 13, "^7CONES [1]");
            host.Button(1, 14, "^8Line1 (2)");
            // Clicking 11, and right-clicking 12, change the multipliers that the add and del
            // buttons show: 15 and 5 here.
            host.Click(1, 11);
            host.Button(1, 11, "^2Add ^0x 15");
            host.Click(1, 12, "ISB_RMB");
            host.Button(1, 12, "^1Del ^0x 5");
            host.Click(1, 14);
            host.Button(1, 14, "^7Line1 (2)");
            host.Mark();
            // A shift-click on add places the chosen pattern. Both objects come back with index
            // 20, the Cone Red they were saved from.
            host.Click(1, 89, "ISB_SHIFT");
            Assert.Equal(new[] { 20, 20 }, Sent(host, "PMO_ADD_OBJECTS")["Info"].AsArray().Select(o => (int)o["Index"]));

            // Twenty-six empty files join CONES_Line1, making 27 patterns in the group, which is
            // the number the refusal reports.
            for (int i = 0; i < 26; i++) File.WriteAllText("patterns/CONES_More" + i + ".txt", "");
            host.Chat(1, "!spo 1 Line2 Cones");
            host.Message(1, "Error. Max amount of patterns reached (27)");

            // The 27 CONES files don't stop a pattern in the new group CONE.
            host.Chat(1, "!spo 1 Gate Cone");
            host.Message(1, "Your pattern Gate was saved");
            host.Mark();
            host.Click(1, 1);
            // The CONE group's button has no fixed ID here, so it is found by its text. With two
            // groups the lone pattern Gate sits at 15, one ID later than Line1 sat with one group.
            host.Click(1, (byte)(int)host.WaitFor("IS_BTN", p => Text(p) == "^0CONE [1]")["ClickID"]);
            host.Click(1, 15);
            host.Button(1, 15, "^7Gate (1)");
            host.Mark();
            host.Click(1, 89, "ISB_SHIFT");
            Assert.Single(Sent(host, "PMO_ADD_OBJECTS")["Info"].AsArray());
        }

        [Fact]
        public void LayoutIsSavedListedLoadedRemovedRenamedAndDeleted()
        {
            HostSide host = Editor();
            // The game adds 35 objects at X 0 to 34. The type-in on button 10 saves them under the
            // track's short name BL1, one line per object.
            Layout(host, "PMO_ADD_OBJECTS", 35);
            host.Button(1, 89, "^2Add ^8(35)");
            host.TypeIn(1, 10, "Track1");
            host.Message(1, "Your layout Track1 was saved to database (35 objects)");
            Assert.Equal(35, File.ReadAllLines("layouts/BL1_Track1.txt").Length);
            host.Button(1, 110, "^0Track1");
            host.Button(1, 111, "^035");
            host.TypeIn(1, 10, "Track1");
            host.Message(1, "Error. The Track1 layout already exists.");
            // The game clears all its objects, so the 35 counted after the load come from the load
            // alone.
            host.Send(new { Type = "IS_AXM", PMOAction = "PMO_CLEAR_ALL" });

            host.Mark();
            // The load goes out as two IS_AXM packets, 5 then 30. The announcement to everyone
            // (UCID 255) comes only after the last of them.
            host.Chat(1, "!load Track1");
            JsonNode loaded = host.Message(255, "^8Layout loaded (Track1^8)");
            Assert.Equal(new[] { 5, 30 }, host.Since("IS_AXM").Select(p => p["Info"].AsArray().Count));
            var sent = host.Since(null);
            Assert.True(sent.IndexOf(loaded) > sent.FindLastIndex(p => (string)p["Type"] == "IS_AXM"));
            Assert.Equal(35, host.Host.ObjectCount);
            host.Chat(1, "!load Track1");
            host.Message(1, "Not possible, layout already loaded");
            host.Mark();
            // Removing sends deletes in the same 5 and 30 split and leaves the game with no
            // objects.
            host.Chat(1, "!remove Track1");
            host.Message(255, "^8Layout removed (Track1^8)");
            Assert.Equal(new[] { 5, 30 }, host.Since("IS_AXM").Select(p => p["Info"].AsArray().Count));
            Assert.Equal(0, host.Host.ObjectCount);

            // Choosing the row turns its name from ^0 to ^7. Typing into 107 then renames the file
            // too, keeping its BL1_ prefix.
            host.Click(1, 110);
            host.Button(1, 110, "^7Track1");
            host.TypeIn(1, 107, "Track2");
            host.Message(1, "Layout was renamed to: Track2");
            Assert.Equal(new[] { "BL1_Track2.txt" }, Directory.GetFiles("layouts").Select(Path.GetFileName));
            // With Track2 chosen, 108 deletes its file, and button 103, highlighted by its click,
            // then reads name (0).
            host.Click(1, 103);
            host.Click(1, 110);
            host.Mark();
            host.Click(1, 108);
            host.Button(1, 103, "^7name (0)");
            Assert.Empty(Directory.GetFiles("layouts"));
            host.Chat(1, "!load Track2");
            host.Message(1, "Layout not found.");
        }

        [Fact]
        public void LayoutsWindowSortsAndScrolls()
        {
            HostSide host = Start(before: () =>
            {
                Directory.CreateDirectory("layouts");
                // File L{i} holds i lines, so each layout's object count equals its number and L00
                // is empty. The files are written out of order, so any order in the list comes
                // from ClaViCo.
                foreach (int i in new[] { 20, 3, 0, 24, 7, 11, 1, 2, 4, 5, 6, 8, 9, 10, 12, 13, 14, 15, 16, 17, 18, 19, 21, 22, 23 })
                    File.WriteAllLines("layouts/BL1_L" + i.ToString("00") + ".txt", Enumerable.Repeat("X1 Y2 Z0 H0 I20 F0", i));
            });
            host.Join(1, true);
            // Sorted by name, L00's name is at 116 and L01's is at 119, three IDs apart.
            host.Chat(1, "!l");
            host.Button(1, 116, "^0L00");
            host.Button(1, 119, "^0L01");
            host.Mark();
            // A right-click on 112 scrolls five rows, so L05 now takes L00's place at 116.
            host.Click(1, 112, "ISB_RMB");
            host.Button(1, 116, "^0L05");
            // After 104, that slot shows L19, with its count of 19 at 117. By descending count
            // (L24, L23, L22, L21, L20, L19), L19 is the sixth, matching the same five-row scroll.
            host.Click(1, 104);
            host.Button(1, 116, "^0L19");
            host.Button(1, 117, "^019");
            host.Mark();
            // With no row chosen, 108 leaves the list as it was.
            host.Click(1, 108);
            host.Button(1, 116, "^0L19");
            // Once L19 is chosen, the next click on 108 deletes it, and the list redrawn after it
            // shows L00 at 173.
            host.Click(1, 116);
            host.Button(1, 116, "^7L19");
            host.Mark();
            host.Click(1, 108);
            host.Button(1, 173, "^0L00");
        }
    }
}
