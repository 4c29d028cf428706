/*
 * Runs the autocross object editor and handles the InSim packet stream for a partial class.
 * Per-connection state lives in CNS, and shared layout state lives in AUP. Incoming packets reach
 * the new_ callbacks, which pass them to same-named handlers. Those handlers store each packet on
 * the sender's Data entry and update statuses, player IDs and server fields in SEP. Object edits
 * are built as IS_AXM packets and passed to Axm2 as a delete followed by an add. Received IS_AXM
 * packets go through AXM and AutocrossAxmCheck, which update AUP.OBJECTS, the checkpoint and
 * start-position lists, and each connection's own object list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using InSimDotNet;
using InSimDotNet.Packets;
using ClaViCo;

namespace ClaViCo
{
    internal partial class ClaViCo
    {
        /// <summary>
        /// Turns the connection's last placed object (type 0) or its whole pattern (type 1) by
        /// AutocrossMultiplier heading steps, and any other type does nothing. Each change is
        /// applied as a delete of the objects as they stand, followed by an add of the changed
        /// objects. Any exception, such as an unknown ucid or an empty object list, is caught and
        /// logged rather than thrown.
        /// </summary>
        public void ModifyHeading(byte ucid, byte type)
        {
            try
            {
                Data data = CNS[ucid];
                int step = data.AutocrossMultiplier;
                if (data.RightClick)
                {
                    // Right-click turns the other way; with the default multiplier of 32 the step
                    // becomes -32.
                    step = -step;
                }
                switch (type)
                {
                    case 0:
                        {
                            // Last() throws on an empty list, which lands in the catch block and
                            // is logged.
                            ObjectInfo objectInfo = data.Objects.Info.Last();
                            IS_AXM removeAxm = new IS_AXM
                            {
                                PMOAction = ActionFlags.PMO_DEL_OBJECTS
                            };
                            removeAxm.Info.Add(objectInfo);
                            // The delete is sent while the object still carries its old heading,
                            // so the heading may only change after this call.
                            Axm2(data.UCID, removeAxm);
                            IS_AXM addAxm = new IS_AXM
                            {
                                PMOAction = ActionFlags.PMO_ADD_OBJECTS
                            };
                            // Heading is a byte, so the step wraps modulo 256: heading 10 with
                            // step -32 adds (byte)-32 = 224 and gives 234.
                            objectInfo.Heading += (byte)step;
                            addAxm.Info.Add(objectInfo);
                            Axm2(data.UCID, addAxm);
                            return;
                        }
                    case 1:
                        if (data.Pattern.Info.Count > 0)
                        {
                            IS_AXM pattern = data.Pattern;
                            pattern.PMOAction = ActionFlags.PMO_DEL_OBJECTS;
                            // The pattern is deleted as currently placed before its objects are
                            // recomputed from PatternOri.
                            Axm2(data.UCID, pattern);
                            sbyte turn = (sbyte)step;
                            // currentTurn is the rotation already applied, read as the first
                            // object's heading now minus its heading in PatternOri, and rotation
                            // is the new total. Example: base heading 100, current heading 132 and
                            // step 32 give currentTurn 32 and rotation 64, all wrapping modulo
                            // 256.
                            byte currentTurn = (byte)(data.Pattern.Info[0].Heading - data.PatternOri.Info[0].Heading);
                            byte rotation = (byte)(turn + currentTurn);
                            data.Pattern.Info[0].Heading += (byte)turn;
                            // Pattern is rebuilt from fresh copies of PatternOri, so the total
                            // rotation is applied to the unturned base each time. Truncation from
                            // earlier turns therefore does not build up.
                            data.Pattern.Info.Clear();
                            for (byte i = 0; i < data.PatternOri.Info.Count; i++)
                            {
                                data.Pattern.Info.Add(new ObjectInfo
                                {
                                    X = data.PatternOri.Info[i].X,
                                    Y = data.PatternOri.Info[i].Y,
                                    Zchar = data.PatternOri.Info[i].Zchar,
                                    Heading = data.PatternOri.Info[i].Heading,
                                    Index = data.PatternOri.Info[i].Index,
                                    Flags = data.PatternOri.Info[i].Flags
                                });
                            }
                            for (byte i = 0; i < data.Pattern.Info.Count; i++)
                            {
                                // Object 0 is the pivot and keeps its position; every other object
                                // is rotated about it.
                                if (i > 0)
                                {
                                    // The heading total is divided by AUT_HEADING_TO_DOUBLE,
                                    // rounded to two and then one decimal place, and multiplied by
                                    // pi/180. The rounded value is therefore treated as degrees
                                    // before being turned into radians.
                                    double radians = Math.Round(Math.Round(rotation / AUT_HEADING_TO_DOUBLE, 2, MidpointRounding.AwayFromZero), 1, MidpointRounding.AwayFromZero) * 0.017453292519943295;
                                    float sin = (float)Math.Sin(radians);
                                    float cos = (float)Math.Cos(radians);
                                    // Offsets from the pivot are scaled by 4096 before rotating
                                    // and divided by 4096 afterwards. The int casts and integer
                                    // division truncate toward zero. Example at 90 degrees: dx
                                    // 4096 and dy 0 give rotatedX near 0 and rotatedY 4096, so an
                                    // object 1 along X from the pivot ends 1 along Y from it.
                                    int dx = data.Pattern.Info[i].X * 4096 - data.Pattern.Info[0].X * 4096;
                                    int dy = data.Pattern.Info[i].Y * 4096 - data.Pattern.Info[0].Y * 4096;
                                    float rotatedX = dx * cos - dy * sin;
                                    float rotatedY = dx * sin + dy * cos;
                                    dx = (int)rotatedX + data.Pattern.Info[0].X * 4096;
                                    dy = (int)rotatedY + data.Pattern.Info[0].Y * 4096;
                                    data.Pattern.Info[i].X = (short)(dx / 4096);
                                    data.Pattern.Info[i].Y = (short)(dy / 4096);
                                }
                            }
                            // Every object, pivot included, gets the total rotation added to its
                            // original heading, so the headings turn by the same amount as the
                            // positions.
                            for (byte i = 0; i < data.Pattern.Info.Count; i++)
                            {
                                data.Pattern.Info[i].Heading += rotation;
                            }
                            data.Pattern.PMOAction = ActionFlags.PMO_ADD_OBJECTS;
                            // The rotated objects are sent back as an add using the same Pattern
                            // packet, now switched to PMO_ADD_OBJECTS.
                            Axm2(data.UCID, data.Pattern);
                            return;
                        }
                        // Reached when the connection has no pattern objects selected, so nothing
                        // is deleted or sent.
                        Mtc(data.UCID, "^7Error. You can't move PatternObjects because you haven't selected any.");
                        return;
                    default:
                        return;
                }
            }
            catch
            {
                LogError(MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Shifts the last placed object (type 0) or the whole pattern (type 1) by
        /// AutocrossMultiplier units, tripled on right-click, in the direction coded by
        /// LeftRightUpDown. The X and Y offsets come from GetNewObjX and GetNewObjY, which take the
        /// step, a heading and that direction code. Other type values return without change.
        /// </summary>
        public void MoveObjects(byte ucid, byte LeftRightUpDown, byte type)
        {
            try
            {
                Data data = CNS[ucid];
                short step = data.AutocrossMultiplier;
                if (data.RightClick)
                {
                    step *= 3;
                }
                switch (type)
                {
                    case 0:
                        {
                            ObjectInfo objectInfo = data.Objects.Info.Last();
                            // A single object moves relative to its own heading. The short cast
                            // wraps if the sum leaves the short range.
                            short newX = (short)(objectInfo.X + GetNewObjX(step, objectInfo.Heading, LeftRightUpDown));
                            short newY = (short)(objectInfo.Y + GetNewObjY(step, objectInfo.Heading, LeftRightUpDown));
                            // If IdenticalXY reports the target coordinates, nothing is sent and
                            // the object stays where it is.
                            if (!IdenticalXY(data.UCID, newX, newY))
                            {
                                IS_AXM removeAxm = new IS_AXM
                                {
                                    PMOAction = ActionFlags.PMO_DEL_OBJECTS
                                };
                                removeAxm.Info.Add(objectInfo);
                                Axm2(data.UCID, removeAxm);
                                // X and Y are changed only after the delete has been passed to
                                // Axm2, because the delete must carry the old position.
                                objectInfo.X = newX;
                                objectInfo.Y = newY;
                                IS_AXM addAxm = new IS_AXM
                                {
                                    PMOAction = ActionFlags.PMO_ADD_OBJECTS
                                };
                                addAxm.Info.Add(objectInfo);
                                Axm2(data.UCID, addAxm);
                                return;
                            }
                            break;
                        }
                    case 1:
                        if (data.Pattern.Info.Count > 0)
                        {
                            IS_AXM pattern = data.Pattern;
                            pattern.PMOAction = ActionFlags.PMO_DEL_OBJECTS;
                            Axm2(data.UCID, pattern);
                            for (byte i = 0; i < data.Pattern.Info.Count; i++)
                            {
                                // Pattern moves use data.objH, the buildpoint heading set by
                                // BuildPoint or AddDelObjects. Every object therefore shifts by
                                // the same offset, whatever its own heading.
                                data.Pattern.Info[i].X += GetNewObjX(step, data.objH, LeftRightUpDown);
                                data.Pattern.Info[i].Y += GetNewObjY(step, data.objH, LeftRightUpDown);
                            }
                            data.Pattern.PMOAction = ActionFlags.PMO_ADD_OBJECTS;
                            Axm2(data.UCID, data.Pattern);
                            // PatternOri is replaced with copies of the moved pattern, making this
                            // placement the new base for ModifyHeading, whose next currentTurn
                            // therefore starts at zero.
                            data.PatternOri.Info.Clear();
                            for (byte i = 0; i < data.Pattern.Info.Count; i++)
                            {
                                data.PatternOri.Info.Add(new ObjectInfo
                                {
                                    X = data.Pattern.Info[i].X,
                                    Y = data.Pattern.Info[i].Y,
                                    Zchar = data.Pattern.Info[i].Zchar,
                                    Heading = data.Pattern.Info[i].Heading,
                                    Index = data.Pattern.Info[i].Index,
                                    Flags = data.Pattern.Info[i].Flags
                                });
                            }
                            return;
                        }
                        Mtc(data.UCID, "^7Error. You can't move PatternObjects because you haven't selected any.");
                        break;
                    default:
                        return;
                }
            }
            catch
            {
                LogError(MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Restores the connection's editor settings to fixed defaults: step 32, both pattern
        /// values 10, and both indexers 0. It also turns import off, then redraws the autocross HUD
        /// and confirms in chat.
        /// </summary>
        public void DefaultObjectsParameters(byte ucid)
        {
            Data data = CNS[ucid];
            data.Import = false;
            data.AutocrossMultiplier = 32;
            data.objZindexer = 0;
            data.objHindexer = 0;
            data.AddPattern = 10;
            data.DelPattern = 10;
            AutocrossHud(ucid);
            Mtc(ucid, "Default Objects Parameters loaded");
        }

        /// <summary>
        /// Saves the connection's most recently added objects as a pattern file. It reads the
        /// message text as an amount, a pattern name and an optional group, separated by spaces.
        /// The file is written as Directory_Patterns/GROUP_name.txt with the group in upper case.
        /// Each failed check is reported to the user through Mtc, and exceptions are logged.
        /// </summary>
        public void SavePatternObjects(byte ucid)
        {
            try
            {
                Data data = CNS[ucid];
                // The text is split on single spaces, so a double space produces an empty word.
                // Only the first three words are read, and any further words are ignored.
                string[] words = data.Msg.DATA_STRING.Split(' ');
                if (words.Length > 1)
                {
                    string amountText = words[0];
                    string patternName = words[1];
                    string groupText = words.Length > 2 ? words[2] : "";
                    string group = groupText.ToUpper();
                    if (groupText == "")
                    {
                        // A missing group falls back to OTHERS, so the text "5 ramp" saves to
                        // OTHERS_ramp.txt.
                        group = "OTHERS";
                    }
                    string[] files = Directory.GetFiles(Directory_Patterns);
                    string path = string.Empty;
                    bool groupExists = false;
                    foreach (string file in files)
                    {
                        if (Path.GetFileNameWithoutExtension(file).StartsWith(group + "_"))
                        {
                            groupExists = true;
                        }
                    }
                    path = Directory_Patterns + "/" + group + "_" + patternName + ".txt";
                    // The joined path is resolved and must still lie under Directory_Patterns. A
                    // name that climbs out of that folder, such as one containing "..", is
                    // answered with a syntax error.
                    if (!IsInsideFolder(Directory_Patterns, path))
                    {
                        Mtc(data.UCID, "Syntax error");
                    }
                    else if (File.Exists(path))
                    {
                        Mtc(data.UCID, "Error. The ^3" + patternName + " ^8pattern already exists. Try a different patternname.");
                    }
                    else
                    {
                        bool canSave = true;
                        if (groupExists)
                        {
                            // Files are counted by their GROUP_ prefix. Once a group already holds
                            // AUT_MAX_PATTERNS files, saving to it is refused, and an existing
                            // file name is rejected before this point.
                            byte count = 0;
                            foreach (string file in files)
                            {
                                if (Path.GetFileNameWithoutExtension(file).StartsWith(group + "_"))
                                {
                                    count++;
                                }
                            }
                            if (count >= AUT_MAX_PATTERNS)
                            {
                                canSave = false;
                            }
                        }
                        if (canSave)
                        {
                            // The amount must parse as a byte (0 to 255) and be no more than
                            // AUT_PACKET_MAX and the number of objects the connection has added.
                            // Text such as 300 fails the parse and gets the error message.
                            bool isAmount = byte.TryParse(amountText, out byte amount);
                            if (isAmount && amount <= AUT_PACKET_MAX && amount <= data.Objects.Info.Count)
                            {
                                using (TextWriter writer = File.CreateText(path))
                                {
                                    // Writes the last amount objects in list order: with 5 objects
                                    // and amount 2, j runs 3 and 4. An amount of 0 creates an
                                    // empty file.
                                    for (int j = data.Objects.Info.Count - amount; j < data.Objects.Info.Count; j++)
                                    {
                                        writer.WriteLine("X" + data.Objects.Info[j].X + " Y" + data.Objects.Info[j].Y + " Z" + data.Objects.Info[j].Zchar
                                            + " H" + data.Objects.Info[j].Heading + " I" + data.Objects.Info[j].Index + " F" + data.Objects.Info[j].Flags);
                                    }
                                }
                                Mtc(data.UCID, "Your pattern ^3" + patternName + " ^8was saved to database (^3" + amount + " ^8objects) in group ^3" + group);
                                return;
                            }
                            Mtc(data.UCID, "Error. Amount (^3" + amountText + "^8) exceeds " + AUT_PACKET_MAX + " or exceeds amount of objects added (^3" + data.Objects.Info.Count + "^8)");
                            return;
                        }
                        else
                        {
                            Mtc(data.UCID, "Error. Max amount of patterns reached (^3" + AUT_MAX_PATTERNS + "^8)");
                        }
                    }
                }
                else
                {
                    Mtc(data.UCID, "Syntax error");
                }
            }
            catch
            {
                LogError(MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Returns true when path, once resolved to a full path, begins with folder's full path
        /// plus one separator, compared ordinally and ignoring case. The added separator stops a
        /// folder named patterns from also accepting patterns2/x.txt.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            string baseFull = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path);
            return full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Sets the connection's buildpoint 100 units from X, Y along heading H, using GetNewXY
        /// with direction code 'U'. It keeps Z and H as given and refreshes the HUD. The stored
        /// objH is the heading MoveObjects uses for pattern moves.
        /// </summary>
        public void BuildPoint(byte ucid, short X, short Y, sbyte Z, byte H)
        {
            Data data = CNS[ucid];
            KeyValuePair<short, short> newXY = GetNewXY(X, Y, 100, H, 'U');
            data.objX = newXY.Key;
            data.objY = newXY.Value;
            data.objZ = Z;
            data.objH = H;
            Mtc(data.UCID, "Buildpoint defined");
            AutocrossHud(data.UCID);
        }

        /// <summary>
        /// Keeps AUP.CHECKPOINTS at no more than one object per checkpoint number, sorted by that
        /// number. Loading and adding append the object, and deleting removes every entry at the
        /// same X and Y. After either, the list is rebuilt.
        /// </summary>
        public void AddDelCheckpoint(ObjectInfo oi, ActionFlags af)
        {
            try
            {
                switch (af)
                {
                    case ActionFlags.PMO_LOADING_FILE:
                    case ActionFlags.PMO_ADD_OBJECTS:
                        AUP.CHECKPOINTS.Info.Add(oi);
                        break;
                    case ActionFlags.PMO_DEL_OBJECTS:
                        {
                            for (int i = AUP.CHECKPOINTS.Info.Count - 1; i >= 0; i--)
                            {
                                if (AUP.CHECKPOINTS.Info[i].X == oi.X && AUP.CHECKPOINTS.Info[i].Y == oi.Y)
                                {
                                    AUP.CHECKPOINTS.Info.RemoveAt(i);
                                }
                            }
                            break;
                        }
                }
                SortedDictionary<byte, ObjectInfo> checkpointsByNumber = new SortedDictionary<byte, ObjectInfo>();
                foreach (ObjectInfo checkpoint in AUP.CHECKPOINTS.Info)
                {
                    // The number is (Flags - 128) modulo 4, so Flags 129 gives 1, 131 gives 3 and
                    // 132 gives 0. AutocrossAxmCheck only passes objects whose Flags are above
                    // 128.
                    byte number = (byte)(checkpoint.Flags - 128);
                    number %= 4;
                    // When a number repeats, only the first entry in list order is kept, so a
                    // newer checkpoint with an existing number is dropped.
                    if (!checkpointsByNumber.ContainsKey(number))
                    {
                        checkpointsByNumber.Add(number, checkpoint);
                    }
                }
                // The list is refilled from the SortedDictionary, so it ends ordered by number
                // from 0 to 3 with at most four entries.
                AUP.CHECKPOINTS.Info.Clear();
                foreach (ObjectInfo checkpoint in checkpointsByNumber.Values)
                {
                    AUP.CHECKPOINTS.Info.Add(checkpoint);
                }
            }
            catch
            {
                LogError(MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Tracks the start position in AUP.STARTPOSITION. Loading or adding appends the object,
        /// while deleting clears the whole list, whichever object is passed.
        /// </summary>
        public void AddDelStartposition(ObjectInfo oi, ActionFlags af)
        {
            try
            {
                string message = string.Empty;
                switch (af)
                {
                    case ActionFlags.PMO_LOADING_FILE:
                    case ActionFlags.PMO_ADD_OBJECTS:
                        AUP.STARTPOSITION.Info.Add(oi);
                        message = "^2START POSITION ADDED";
                        break;
                    case ActionFlags.PMO_DEL_OBJECTS:
                        AUP.STARTPOSITION.Info.Clear();
                        message = "^1START POSITION REMOVED";
                        break;
                }
            }
            catch
            {
                LogError(MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Refreshes the total-objects button for every connection that has the editor open; the
        /// packet's fields are not read here.
        /// </summary>
        public void AutocrossAxiCheck(IS_AXI axi)
        {
            try
            {
                foreach (Data data in CNS.Values)
                {
                    if (data.Editor)
                    {
                        UpdateTotalObjectsButton(data.UCID);
                    }
                }
            }
            catch
            {
                LogError(MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Applies an object packet to the shared layout state and to each connection's lists.
        /// Marker objects are those with Index below 192 and Flags of at least 128. Flags of
        /// exactly 128 goes to AddDelStartposition, and anything higher goes to AddDelCheckpoint.
        /// If the packet held a marker or cleared everything, open MARSHALL submenus are refreshed.
        /// </summary>
        public void AutocrossAxmCheck(IS_AXM axm)
        {
            try
            {
                switch (axm.PMOAction)
                {
                    case ActionFlags.PMO_CLEAR_ALL:
                        {
                            // Clear-all empties the start, checkpoint and object lists and
                            // announces each loaded layout as removed before forgetting them. It
                            // resets AUP.LAYOUT and every connection's object list, then redraws
                            // open editors and layout menus.
                            AUP.STARTPOSITION.Info.Clear();
                            AUP.CHECKPOINTS.Info.Clear();
                            foreach (string layout in AUP.LAYOUTSLOADED)
                            {
                                Mtc2("^8Layout removed (" + layout + "^8)");
                            }
                            AUP.LAYOUTSLOADED.Clear();
                            AUP.LAYOUT = new LAYOUT();
                            AUP.OBJECTS.Info.Clear();
                            foreach (Data data in CNS.Values)
                            {
                                data.Objects.Info.Clear();
                                if (data.Editor)
                                {
                                    AutocrossHud(data.UCID);
                                }
                                if (data.Layouts)
                                {
                                    Layouts(data.UCID, 0);
                                }
                            }
                            break;
                        }
                    case ActionFlags.PMO_LOADING_FILE:
                        {
                            // Loaded objects go into AUP.OBJECTS directly rather than through
                            // AddDelObjects, so no connection's buildpoint fields change.
                            for (byte i = 0; i < axm.NumO; i++)
                            {
                                AUP.OBJECTS.Info.Add(axm.Info[i]);
                            }
                            foreach (Data data in CNS.Values)
                            {
                                // Only connections in import mode that have the editor or layout
                                // menu open copy the loaded objects into their own list.
                                if ((data.Editor || data.Layouts) && data.Import)
                                {
                                    for (byte i = 0; i < axm.NumO; i++)
                                    {
                                        data.Objects.Info.Add(axm.Info[i]);
                                    }
                                    // When PMOFlags equals 1, import mode ends after this packet
                                    // for these connections.
                                    if ((int)axm.PMOFlags == 1)
                                    {
                                        data.Import = false;
                                    }
                                    AutocrossHud(data.UCID);
                                }
                            }
                            for (byte i = 0; i < axm.NumO; i++)
                            {
                                if (axm.Info[i].Index < 192 && axm.Info[i].Flags >= 128)
                                {
                                    if (axm.Info[i].Flags == 128)
                                    {
                                        AddDelStartposition(axm.Info[i], axm.PMOAction);
                                    }
                                    else if (axm.Info[i].Flags > 128)
                                    {
                                        AddDelCheckpoint(axm.Info[i], axm.PMOAction);
                                    }
                                }
                            }
                            break;
                        }
                    case ActionFlags.PMO_ADD_OBJECTS:
                        {
                            // When AUP.LAYOUT.ACTION is 1, an add packet triggers
                            // LoadRemoveLayout; ACTION 2 does the same for delete packets.
                            if (AUP.LAYOUT.ACTION == 1)
                            {
                                LoadRemoveLayout();
                            }
                            // Packets with UCID 0 skip AddDelObjects, so their objects are not
                            // added to AUP.OBJECTS in this branch.
                            if (axm.UCID > 0)
                            {
                                AddDelObjects(axm.UCID, axm);
                            }
                            for (byte i = 0; i < axm.NumO; i++)
                            {
                                if (axm.Info[i].Index < 192 && axm.Info[i].Flags >= 128)
                                {
                                    if (axm.Info[i].Flags == 128)
                                    {
                                        AddDelStartposition(axm.Info[i], axm.PMOAction);
                                    }
                                    else if (axm.Info[i].Flags > 128)
                                    {
                                        AddDelCheckpoint(axm.Info[i], axm.PMOAction);
                                    }
                                }
                            }
                            foreach (Data data in CNS.Values)
                            {
                                // Every connection in import mode receives added objects, whether
                                // or not a menu is open, unlike the loading case.
                                if (data.Import)
                                {
                                    for (byte i = 0; i < axm.NumO; i++)
                                    {
                                        data.Objects.Info.Add(axm.Info[i]);
                                    }
                                    AutocrossHud(data.UCID);
                                }
                            }
                            break;
                        }
                    case ActionFlags.PMO_DEL_OBJECTS:
                        {
                            if (AUP.LAYOUT.ACTION == 2)
                            {
                                LoadRemoveLayout();
                            }
                            if (axm.UCID > 0)
                            {
                                AddDelObjects(axm.UCID, axm);
                            }
                            for (byte i = 0; i < axm.NumO; i++)
                            {
                                if (axm.Info[i].Index < 192 && axm.Info[i].Flags >= 128)
                                {
                                    if (axm.Info[i].Flags == 128)
                                    {
                                        AddDelStartposition(axm.Info[i], axm.PMOAction);
                                    }
                                    else if (axm.Info[i].Flags > 128)
                                    {
                                        AddDelCheckpoint(axm.Info[i], axm.PMOAction);
                                    }
                                }
                            }
                            break;
                        }
                }
                bool markerChanged = false;
                // markerChanged is set if any object in the packet is a marker, whatever the
                // action.
                for (byte i = 0; i < axm.NumO; i++)
                {
                    if (axm.Info[i].Index < 192 && axm.Info[i].Flags >= 128)
                    {
                        markerChanged = true;
                    }
                }
                if (markerChanged || axm.PMOAction == ActionFlags.PMO_CLEAR_ALL)
                {
                    foreach (Data data in CNS.Values)
                    {
                        if (data.EditorMenu == EDITORMENUS.MARSHALL)
                        {
                            UpdateEditorSubmenus(data.UCID);
                        }
                    }
                }
            }
            catch
            {
                LogError(MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Adds to or deletes from AUP.OBJECTS and, when ucid is above 0, the connection's own
        /// list. It then copies the connection's last remaining object into its obj fields as the
        /// new buildpoint. Actions other than add and delete return without touching any state.
        /// </summary>
        public void AddDelObjects(byte ucid, IS_AXM axm)
        {
            try
            {
                switch (axm.PMOAction)
                {
                    case ActionFlags.PMO_ADD_OBJECTS:
                        {
                            for (byte i = 0; i < axm.Info.Count; i++)
                            {
                                AUP.OBJECTS.Info.Add(axm.Info[i]);
                            }
                            if (ucid > 0)
                            {
                                Data data = CNS[ucid];
                                for (byte i = 0; i < axm.Info.Count; i++)
                                {
                                    data.Objects.Info.Add(axm.Info[i]);
                                }
                            }
                            break;
                        }
                    case ActionFlags.PMO_DEL_OBJECTS:
                        {
                            for (byte i = 0; i < axm.Info.Count; i++)
                            {
                                for (int j = AUP.OBJECTS.Info.Count - 1; j >= 0; j--)
                                {
                                    // Matching compares X, Y, Zchar and Heading only. Every stored
                                    // object at that spot and heading is removed, whatever its
                                    // Index or Flags.
                                    if (AUP.OBJECTS.Info[j].X == axm.Info[i].X && AUP.OBJECTS.Info[j].Y == axm.Info[i].Y && AUP.OBJECTS.Info[j].Zchar == axm.Info[i].Zchar && AUP.OBJECTS.Info[j].Heading == axm.Info[i].Heading)
                                    {
                                        AUP.OBJECTS.Info.RemoveAt(j);
                                    }
                                }
                            }
                            if (ucid > 0)
                            {
                                Data data = CNS[ucid];
                                for (byte i = 0; i < axm.Info.Count; i++)
                                {
                                    for (int j = data.Objects.Info.Count - 1; j >= 0; j--)
                                    {
                                        if (data.Objects.Info[j].X == axm.Info[i].X && data.Objects.Info[j].Y == axm.Info[i].Y && data.Objects.Info[j].Zchar == axm.Info[i].Zchar && data.Objects.Info[j].Heading == axm.Info[i].Heading)
                                        {
                                            data.Objects.Info.RemoveAt(j);
                                        }
                                    }
                                }
                                break;
                            }
                            break;
                        }
                    default:
                        return;
                }
                if (ucid > 0)
                {
                    Data data = CNS[ucid];
                    // With an empty list the obj fields keep their previous values; the HUD is
                    // redrawn either way.
                    if (data.Objects.Info.Count > 0)
                    {
                        ObjectInfo objectInfo = data.Objects.Info.Last();
                        data.objX = objectInfo.X;
                        data.objY = objectInfo.Y;
                        data.objZ = (sbyte)objectInfo.Zchar;
                        data.objH = objectInfo.Heading;
                        data.objI = objectInfo.Index;
                        data.objF = objectInfo.Flags;
                    }
                    AutocrossHud(data.UCID);
                }
            }
            catch
            {
                LogError(MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Each new_ callback drops the InSim argument and forwards the packet to the same-named
        /// handler, which holds the logic and its own error logging.
        /// </summary>
        private void new_NCN(InSim insim, IS_NCN ncn)
        {
            NCN(ncn);
        }

        private void new_NPL(InSim insim, IS_NPL npl)
        {
            NPL(npl);
        }

        private void new_PLL(InSim insim, IS_PLL pll)
        {
            PLL(pll);
        }

        private void new_PLP(InSim insim, IS_PLP plp)
        {
            PLP(plp);
        }

        private void new_CNL(InSim insim, IS_CNL cnl)
        {
            CNL(cnl);
        }

        private void new_ISM(InSim insim, IS_ISM ism)
        {
            ISM(ism);
        }

        private void new_VER(InSim insim, IS_VER ver)
        {
            VER(ver);
        }

        private void new_ACR(InSim insim, IS_ACR acr)
        {
            ACR(acr);
        }

        private void new_AXI(InSim insim, IS_AXI axi)
        {
            AXI(axi);
        }

        private void new_AXM(InSim insim, IS_AXM axm)
        {
            AXM(axm);
        }

        private void new_BFN(InSim insim, IS_BFN bfn)
        {
            BFN(bfn);
        }

        private void new_BTC(InSim insim, IS_BTC btc)
        {
            BTC(btc);
        }

        private void new_BTT(InSim insim, IS_BTT btt)
        {
            BTT(btt);
        }

        private void new_CON(InSim insim, IS_CON con)
        {
            CON(con);
        }

        private void new_CPR(InSim insim, IS_CPR cpr)
        {
            CPR(cpr);
        }

        private void new_CRS(InSim insim, IS_CRS crs)
        {
            CRS(crs);
        }

        private void new_LAP(InSim insim, IS_LAP lap)
        {
            LAP(lap);
        }

        private void new_MCI(InSim insim, IS_MCI mci)
        {
            MCI(mci);
        }

        private void new_MSO(InSim insim, IS_MSO mso)
        {
            MSO(mso);
        }

        private void new_OBH(InSim insim, IS_OBH obh)
        {
            OBH(obh);
        }

        private void new_PEN(InSim insim, IS_PEN pen)
        {
            PEN(pen);
        }

        private void new_PIT(InSim insim, IS_PIT pit)
        {
            PIT(pit);
        }

        private void new_PLA(InSim insim, IS_PLA pla)
        {
            PLA(pla);
        }

        private void new_PSF(InSim insim, IS_PSF psf)
        {
            PSF(psf);
        }

        private void new_STA(InSim insim, IS_STA sta)
        {
            STA(sta);
        }

        private void new_VTN(InSim insim, IS_VTN vtn)
        {
            VTN(vtn);
        }

        /// <summary>
        /// Registers a new connection. IDS maps its UCID to PLID 0 until a car joins, and every
        /// UCID except 0 gets a Data entry in CNS with spectating status. If the UCID is already
        /// present, Add throws and the error is logged.
        /// </summary>
        private void NCN(IS_NCN ncn)
        {
            try
            {
                IDS.Add(ncn.UCID, 0);
                SEP.TOTALCONNECTIONS = ncn.Total;
                if (ncn.UCID != 0)
                {
                    Data data = new Data();
                    data.pNCN = ncn;
                    data.UCID = ncn.UCID;
                    data.Username = ncn.UName.ToLower();
                    data.Playername = ncn.PName;
                    data.Admin = ncn.Admin;
                    CNS.Add(ncn.UCID, data);
                    data.Status = STATUSES.SPECTATING;
                }
            }
            catch
            {
                LogError(MethodBase.GetCurrentMethod().Name);
            }
        }

        private void NPL(IS_NPL npl)
        {
            try
            {
                // Remove then Add replaces the UCID's PLID mapping, so a rejoin does not throw on
                // a duplicate key.
                IDS.Remove(npl.UCID);
                IDS.Add(npl.UCID, npl.PLID);
                SEP.NUMP = npl.NumP;
                Data data = CNS[npl.UCID];
                data.pNPL = npl;
                data.PLID = npl.PLID;
                data.Playername = npl.PName;
                data.CarName = npl.CName;
                data.Plate = npl.Plate;
                // Bfn is called for ClickID 238, the same ID at which PLL and PLP draw the credit
                // button.
                Bfn(data.UCID, 238);
                data.Status = STATUSES.TRACK;
            }
            catch
            {
                LogError(MethodBase.GetCurrentMethod().Name);
            }
        }

        private void PLL(IS_PLL pll)
        {
            try
            {
                // Get returns 0 when it cannot resolve the PLID; the log text names a time-out or
                // lost connection as likely causes.
                if (Get(pll.PLID, "PLL") == 0)
                {
                    LogError("IS_PLL: user TIME_OUT or LOST_CONN ?");
                }
                else
                {
                    Data data = CNS[Get(pll.PLID, "PLL")];
                    data.pPLL = pll;
                    // Leaving the track redraws button 238, sets spectating status and resets the
                    // stored PLID to 0.
                    Btn2(data.UCID, 238, ButtonStyles.ISB_LEFT | ButtonStyles.ISB_C1 | ButtonStyles.ISB_C2 | ButtonStyles.ISB_C4, 189, 165, 33, 7, "^6ClaViCo ^8by lanvavel");
                    data.Status = STATUSES.SPECTATING;
                    data.PLID = 0;
                }
            }
            catch
            {
                LogError(MethodBase.GetCurrentMethod().Name);
            }
        }

        private void PLP(IS_PLP plp)
        {
            try
            {
                Data data = CNS[Get(plp.PLID, "PLP")];
                data.pPLP = plp;
                // Entering the garage redraws the same button 238 with a different colour code and
                // sets garage status.
                Btn2(data.UCID, 238, ButtonStyles.ISB_LEFT | ButtonStyles.ISB_C1 | ButtonStyles.ISB_C2 | ButtonStyles.ISB_C4, 189, 165, 33, 7, "^3ClaViCo ^8by lanvavel");
                data.Status = STATUSES.GARAGE;
            }
            catch
            {
                LogError(MethodBase.GetCurrentMethod().Name);
            }
        }

        private void CNL(IS_CNL cnl)
        {
            try
            {
                // Removes the UCID from IDS and its connection entry from CNS, after storing the
                // final packet on it.
                IDS.Remove(cnl.UCID);
                SEP.TOTALCONNECTIONS = cnl.Total;
                Data data = CNS[cnl.UCID];
                data.pCNL = cnl;
                CNS.Remove(cnl.UCID);
            }
            catch
            {
                // The catch repeats the removal so that a failed lookup still leaves no CNS entry
                // for the departed UCID.
                CNS.Remove(cnl.UCID);
                LogError(MethodBase.GetCurrentMethod().Name);
            }
        }

        private void ISM(IS_ISM ism)
        {
            try
            {
                // Host details are stored before SetupDirectories runs. TINY_SST then asks for the
                // state packet that STA handles.
                SEP.HOST = ism.Host;
                SEP.HOSTNAME = ism.HName;
                SetupDirectories();
                Tiny(TinyType.TINY_SST);
            }
            catch
            {
                LogError(MethodBase.GetCurrentMethod().Name);
            }
        }

        private void VER(IS_VER ver)
        {
            try
            {
                // TINY_ISM asks for the IS_ISM packet, so VER leads to ISM, which in turn requests
                // the state packet.
                SEP.VERSION = ver.Version;
                SEP.PRODUCT = ver.Product;
                SEP.INSIMVER = ver.InSimVer;
                Tiny(TinyType.TINY_ISM);
            }
            catch
            {
                LogError(MethodBase.GetCurrentMethod().Name);
            }
        }

        private void ACR(IS_ACR acr)
        {
            try
            {
            }
            catch
            {
                LogError(MethodBase.GetCurrentMethod().Name);
            }
        }

        private void AXI(IS_AXI axi)
        {
            try
            {
                // Stores the current layout's start, name, checkpoint count and object count, then
                // refreshes open editors.
                SEP.AXSTART = axi.AXStart;
                SEP.LNAME = axi.LName;
                SEP.NUMCP = axi.NumCP;
                SEP.NUMO = axi.NumO;
                AutocrossAxiCheck(axi);
            }
            catch
            {
                LogError(MethodBase.GetCurrentMethod().Name);
            }
        }

        private void AXM(IS_AXM axm)
        {
            try
            {
                // TINY_AXI is requested first, so a fresh IS_AXI reaches AXI and refreshes object
                // totals after this change.
                Tiny(TinyType.TINY_AXI);
                if (axm.UCID > 0)
                {
                    // The packet is stored only for a real connection, since UCID 0 has no CNS
                    // entry.
                    Data data = CNS[axm.UCID];
                    data.pAXM = axm;
                }
                AutocrossAxmCheck(axm);
                switch (axm.PMOAction)
                {
                    case ActionFlags.PMO_CLEAR_ALL:
                        break;
                    case ActionFlags.PMO_LOADING_FILE:
                        break;
                    case ActionFlags.PMO_ADD_OBJECTS:
                        break;
                    case ActionFlags.PMO_DEL_OBJECTS:
                        break;
                }
            }
            catch
            {
                // Logs the object action instead of the method name, so a failure shows which kind
                // of packet caused it.
                LogError("IS_AXM: " + axm.PMOAction.ToString());
            }
        }

        private void BFN(IS_BFN bfn)
        {
            try
            {
                Data data = CNS[bfn.UCID];
                data.pBFN = bfn;
                // Reached when the user clears InSim buttons. It resets menu and box state and
                // closes editor and layout mode, so BTC stops routing clicks to them.
                MtcSp(data.UCID, "^7SHIFT + I : ^8InSim buttons cleared");
                data.SubMenu = 0;
                data.BtnBox = 0;
                data.Editor = false;
                data.Layouts = false;
            }
            catch
            {
                LogError(MethodBase.GetCurrentMethod().Name);
            }
        }

        private void BTC(IS_BTC btc)
        {
            try
            {
                Data data = CNS[btc.UCID];
                data.pBTC = btc;
                // A double click is two consecutive clicks on the same ClickID; the first click
                // after any other button counts as single.
                data.OldClickID = data.ClickID;
                data.ClickID = btc.ClickID;
                data.DoubleClick = data.OldClickID == data.ClickID;
                data.RightClick = btc.CFlags.HasFlag(ClickFlags.ISB_RMB);
                data.CtrlClick = btc.CFlags.HasFlag(ClickFlags.ISB_CTRL);
                data.ShiftClick = btc.CFlags.HasFlag(ClickFlags.ISB_SHIFT);
                // When open, the layout menu claims ClickIDs 100 to 239 and takes priority over
                // the editor.
                if (data.Layouts && btc.ClickID >= 100 && btc.ClickID <= 239)
                {
                    Layouts(data.UCID, btc.ClickID);
                }
                else if (data.Editor)
                {
                    AutocrossClicks(data.UCID, btc.ClickID);
                }
            }
            catch
            {
                LogError(MethodBase.GetCurrentMethod().Name);
            }
        }

        private void BTT(IS_BTT btt)
        {
            try
            {
                Data data = CNS[btt.UCID];
                data.pBTT = btt;
                // Stores the typed text and the button it belongs to, for AutocrossBttClicks to
                // read from the connection's Data.
                data.ClickID = btt.ClickID;
                data.BttText = btt.Text;
                AutocrossBttClicks(data.UCID);
            }
            catch
            {
                LogError(MethodBase.GetCurrentMethod().Name);
            }
        }

        private void CON(IS_CON con)
        {
            try
            {
                // A contact involves two cars, so both drivers' records receive the same packet.
                // If the first lookup throws, the second is skipped.
                CNS[Get(con.A.PLID, "CON")].pCON = con;
                CNS[Get(con.B.PLID, "CON")].pCON = con;
            }
            catch
            {
                LogError(MethodBase.GetCurrentMethod().Name);
            }
        }

        private void CPR(IS_CPR cpr)
        {
            try
            {
                Data data = CNS[cpr.UCID];
                data.pCPR = cpr;
                // Keeps the stored player name and plate in step with the connection's rename.
                data.Playername = cpr.PName;
                data.Plate = cpr.Plate;
            }
            catch
            {
                LogError(MethodBase.GetCurrentMethod().Name);
            }
        }

        private void CRS(IS_CRS crs)
        {
            try
            {
                CNS[Get(crs.PLID, "CRS")].pCRS = crs;
            }
            catch
            {
                LogError(MethodBase.GetCurrentMethod().Name);
            }
        }

        private void LAP(IS_LAP lap)
        {
            try
            {
                Data data = CNS[Get(lap.PLID, "LAP")];
                data.pLAP = lap;
                data.Lap = lap.LapsDone;
            }
            catch
            {
                LogError(MethodBase.GetCurrentMethod().Name);
            }
        }

        private void MCI(IS_MCI mci)
        {
            // Each car has its own try block, so a car whose PLID cannot be resolved is logged and
            // the remaining cars are still updated.
            foreach (CompCar car in mci.Info)
            {
                try
                {
                    Data data = CNS[Get(car.PLID, "MCI")];
                    data.pMCI = mci;
                    data.CompCarFlags = car.Info;
                    data.Lap = car.Lap;
                    data.Position = car.Position;
                    data.X = car.X;
                    data.Y = car.Y;
                    data.Z = car.Z;
                    data.H = car.Heading;
                    data.Angvel = car.AngVel;
                    data.Direction = car.Direction;
                    data.Speed = car.Speed;
                }
                catch
                {
                    LogError(MethodBase.GetCurrentMethod().Name);
                }
            }
        }

        private void MSO(IS_MSO mso)
        {
            try
            {
                Data data = CNS[mso.UCID];
                data.pMSO = mso;
                // After the packet is stored, GetMsoData receives the whole message for further
                // handling.
                GetMsoData(mso);
            }
            catch
            {
                LogError(MethodBase.GetCurrentMethod().Name);
            }
        }

        private void OBH(IS_OBH obh)
        {
            try
            {
            }
            catch
            {
                LogError(MethodBase.GetCurrentMethod().Name);
            }
        }

        private void PEN(IS_PEN pen)
        {
            try
            {
                Data data = CNS[Get(pen.PLID, "PEN")];
                data.pPEN = pen;
                // Stores the new penalty and its reason for the driver behind this PLID.
                data.Penalties = pen.NewPen;
                data.Reason = pen.Reason;
            }
            catch
            {
                LogError(MethodBase.GetCurrentMethod().Name);
            }
        }

        private void PIT(IS_PIT pit)
        {
            try
            {
                Data data = CNS[Get(pit.PLID, "PIT")];
                data.pPIT = pit;
                // Pit stop, pit lane and pit exit packets each just set the driver's status, to
                // PITSTOP, PITLANE and TRACK respectively.
                data.Status = STATUSES.PITSTOP;
            }
            catch
            {
                LogError(MethodBase.GetCurrentMethod().Name);
            }
        }

        private void PLA(IS_PLA pla)
        {
            try
            {
                Data data = CNS[Get(pla.PLID, "PLA")];
                data.pPLA = pla;
                data.Status = STATUSES.PITLANE;
            }
            catch
            {
                LogError(MethodBase.GetCurrentMethod().Name);
            }
        }

        private void PSF(IS_PSF psf)
        {
            try
            {
                Data data = CNS[Get(psf.PLID, "PSF")];
                data.pPSF = psf;
                data.Status = STATUSES.TRACK;
            }
            catch
            {
                LogError(MethodBase.GetCurrentMethod().Name);
            }
        }

        private void STA(IS_STA sta)
        {
            try
            {
                // Refreshes the server-wide player count, track, weather and wind from the state
                // packet.
                SEP.NUMP = sta.NumP;
                SEP.TRACKNAME = sta.Track;
                SEP.WEATHER = sta.Weather;
                SEP.WIND = sta.Wind;
            }
            catch
            {
                LogError(MethodBase.GetCurrentMethod().Name);
            }
        }

        private void VTN(IS_VTN vtn)
        {
            try
            {
                Data data = CNS[vtn.UCID];
                data.pVTN = vtn;
                // Records the vote action in SEP as a single server-wide value, alongside storing
                // the packet on the voter's Data entry.
                SEP.VOTEACTION = vtn.Action;
            }
            catch
            {
                LogError(MethodBase.GetCurrentMethod().Name);
            }
        }
    }
}
