/*
 * Builds the autocross editor's button panel for one connection and holds the editor's layout
 * rules: limits on how many objects and marshalls a layout may hold, a check that start, finish
 * and each checkpoint are added only once, and the mapping between index/flag bytes and marker
 * kinds. It also holds the geometry that places new objects step by step along a heading.
 * AddObjects, DelObjects and ModifyAltitude build IS_AXM packets and hand them to Axm2. They read
 * and update the per-connection Data in CNS: the cursor objX/objY/objZ/objH, the step indexers,
 * the Pattern and PatternOri copies and the Objects list. The limit counts come from the layout in
 * AUP, while duplicate-position checks look only at the connection's own Objects list.
 * AutocrossHud, DelObjects, AddObjects and ModifyAltitude catch every exception and log their own
 * method name through LogError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using InSimDotNet.Packets;

namespace ClaViCo {
    internal partial class ClaViCo {
        /// <summary>
        /// Draws the panel only while CN.Editor is set. The digit after each '^' is the LFS text
        /// colour, which the code varies to mark the current choice, and a button built without
        /// ISB_CLICK can't be clicked.
        /// </summary>
        public void AutocrossHud(byte ucid) {
            try {
            Data CN = CNS[ucid];
            if (CN.Editor) {
                // Ids start at 61 and go up by one per button, so the 29 buttons take ids 61 to
                // 89; inserting or removing a button shifts every later id.
                byte Id = 61;
                ButtonStyles Trans;
                byte Saturation;
                //Introduction
                Btn(CN.UCID, Id, ButtonStyles.ISB_LIGHT, 18, 17, 38, 35, "");
                Id++;
                Btn(CN.UCID, Id, ButtonStyles.ISB_DARK, 18, 17, 38, 35, "");
                Id++;
                Btn(CN.UCID, Id, ButtonStyles.ISB_DARK, 18, 17, 38, 35, "");
                Id++;
                // Shows AutocrossMultiplier, the step ModifyAltitude adds to or takes from Zchar.
                Btt(CN.UCID, Id, 10, "custom multiplier value (4 = 25cm)", ButtonStyles.ISB_LIGHT | ButtonStyles.ISB_CLICK, 20, 18, 6, 5, "^0x" + CN.AutocrossMultiplier);
                Id++;
                //Multipliers
                byte i = 0;
                byte left = 24;
                byte top = 20;
                // One button per GetMultiplier entry (1, 4, 8, 16, 32, 64), each 5 units further
                // along than the last, starting at 24.
                for (; i < GetMultiplier().Count; i++, Id++, left += 5) {
                    Saturation = 8;
                    Trans = ButtonStyles.ISB_DARK;
                    // The entry equal to the multiplier is drawn light in colour 7, an entry equal
                    // to the multiplier divided by 100 light in colour 6, and every other entry
                    // dark in colour 8.
                    if (GetMultiplier()[i] == CN.AutocrossMultiplier) {
                        Saturation = 7;
                        Trans = ButtonStyles.ISB_LIGHT;
                    } else if (GetMultiplier()[i] == CN.AutocrossMultiplier / 100) {
                        Saturation = 6;
                        Trans = ButtonStyles.ISB_LIGHT;
                    }
                    Btn(CN.UCID, Id, Trans | ButtonStyles.ISB_CLICK, top, left, 5, 5, "^" + Saturation + "x" + GetMultiplier()[i]);
                }

                //Specification
                Btt(CN.UCID, Id, 10, "1 = 6.25cm", ButtonStyles.ISB_LIGHT | ButtonStyles.ISB_CLICK, 25, 18, 13, 6, "^0Width: " + CN.ObjectW);
                Id++;
                Btt(CN.UCID, Id, 10, "1 = 6.25cm", ButtonStyles.ISB_LIGHT | ButtonStyles.ISB_CLICK, 25, 31, 13, 6, "^0Length: " + CN.ObjectL);
                Id++;

                // Cursor height objZ is in quarter metres, so objZ 6 shows as 1.5m; it turns
                // clickable in colour 4 only once the connection has objects.
                Saturation = 8;
                Trans = ButtonStyles.ISB_C1 | ButtonStyles.ISB_C2 | ButtonStyles.ISB_C4;
                if (CN.Objects.Info.Count > 0) {
                    Saturation = 4;
                    Trans = ButtonStyles.ISB_CLICK;
                }
                Btn(CN.UCID, Id, ButtonStyles.ISB_LIGHT | Trans, 31, 18, 13, 5, "^" + Saturation + CN.objZ / 4.0 + "m");
                Id++;
                // The Z step gets a leading '+' when zero or positive; a negative value already
                // carries its '-', e.g. -2 shows -0.5m.
                string objZREditor = string.Empty;
                if (!(CN.objZindexer < 0)) {
                    objZREditor = "+";
                }
                Btn(CN.UCID, Id, ButtonStyles.ISB_LIGHT | ButtonStyles.ISB_CLICK | ButtonStyles.ISB_C2 | ButtonStyles.ISB_C4, 31, 31, 13, 5, "^8" + objZREditor + CN.objZindexer / 4.0 + "m");
                Id++;
                Saturation = 8;
                Trans = ButtonStyles.ISB_C1 | ButtonStyles.ISB_C2 | ButtonStyles.ISB_C4;
                if (CN.Objects.Info.Count > 0) {
                    Saturation = 3;
                    Trans = ButtonStyles.ISB_CLICK;
                }
                // Heading text is 180 minus the absolute value of HeadingToDegrees, both rounded
                // to one decimal.
                Btn(CN.UCID, Id, ButtonStyles.ISB_LIGHT | Trans, 36, 18, 13, 5, "^" + Saturation + Math.Round((180 - Math.Abs(Math.Round(HeadingToDegrees(CN.objH), 1))), 1) + "°");
                Id++;
                // objHindexer is shown as a signed byte step: 0 to 127 as positive, 128 and above
                // as the value minus 256, times 1.4; 10 gives +14 and 250 gives -8.4.
                string DYREditor = string.Empty;
                if (CN.objHindexer >= 0 && CN.objHindexer < 128) {
                    DYREditor = "^8+" + Math.Round(CN.objHindexer * 1.4, 2);
                } else if (CN.objHindexer >= 128) {
                    DYREditor = "^8" + Math.Round(((CN.objHindexer - 256) * 1.4), 2);
                }
                Btn(CN.UCID, Id, ButtonStyles.ISB_LIGHT | ButtonStyles.ISB_CLICK | ButtonStyles.ISB_C1, 36, 31, 13, 5, DYREditor + "°");
                Id++;
                //Object Alligner
                Btn(CN.UCID, Id, ButtonStyles.ISB_LIGHT, 25, 44, 10, 16, "");
                Id++;
                Saturation = 8;
                Trans = ButtonStyles.ISB_C1 | ButtonStyles.ISB_C2 | ButtonStyles.ISB_C4;
                if (CN.Objects.Info.Count > 0) {
                    Saturation = 0;
                    Trans = ButtonStyles.ISB_CLICK;
                }
                Btn(CN.UCID, Id, Trans | ButtonStyles.ISB_LEFT, 30, 44, 4, 6, "^" + Saturation + "‹");
                Id++;
                Btn(CN.UCID, Id, Trans | ButtonStyles.ISB_RIGHT, 30, 50, 4, 6, "^" + Saturation + "›");
                Id++;
                Btn(CN.UCID, Id, Trans, 25, 47, 4, 6, "^" + Saturation + "^H¡¶");
                Id++;
                Btn(CN.UCID, Id, Trans, 35, 47, 4, 6, "^" + Saturation + "^H¡¿");
                Id++;
                // Aligner codes 1 to 4 stand for LEFT, RIGHT, UP and DOWN, the same codes
                // GetNewObjX, GetNewObjY and AddObjects read from ObjectAlligner; the active one
                // is drawn light in colour 7.
                string[] Aligner = { "LEFT", "RIGHT", "UP", "DOWN" };
                i = 0;
                left = 18;
                top = 41;
                for (; i < Aligner.Length; i++, Id++, left += 9) {
                    Saturation = 8;
                    Trans = ButtonStyles.ISB_CLICK | ButtonStyles.ISB_DARK;
                    if (i + 1 == CN.ObjectAlligner) {
                        Saturation = 7;
                        Trans = ButtonStyles.ISB_CLICK | ButtonStyles.ISB_LIGHT;
                    }
                    Btn(CN.UCID, Id, Trans, top, left, 9, 5, "^" + Saturation + Aligner[i]);
                }
                //Others
                Btn(CN.UCID, Id, ButtonStyles.ISB_LIGHT | ButtonStyles.ISB_CLICK | ButtonStyles.ISB_C1 | ButtonStyles.ISB_C4, 46, 18, 6, 5, "Exit");
                Id++;
                // Import is drawn in a different colour combination while CN.Import is set, and it
                // stays clickable either way.
                ButtonStyles TransD = ButtonStyles.ISB_C1 | ButtonStyles.ISB_C2 | ButtonStyles.ISB_C4;
                if (CN.Import) {
                    TransD = ButtonStyles.ISB_C2 | ButtonStyles.ISB_C4;
                }
                Btn(CN.UCID, Id, ButtonStyles.ISB_CLICK | ButtonStyles.ISB_LIGHT | TransD, 46, 24, 8, 5, "Import");
                Id++;
                // Del is clickable, in colour 1, only while the connection has objects.
                Saturation = 1;
                Trans = ButtonStyles.ISB_CLICK | ButtonStyles.ISB_LIGHT;
                if (CN.Objects.Info.Count == 0) {
                    Saturation = 8;
                    Trans = ButtonStyles.ISB_LIGHT | ButtonStyles.ISB_C1 | ButtonStyles.ISB_C2 | ButtonStyles.ISB_C4;
                }
                Btn(CN.UCID, Id, Trans, 46, 32, 10, 5, "^" + Saturation + "Del");
                Id++;
                // Add loses ISB_CLICK and turns grey once the connection's own Objects count
                // reaches AUT_OBJECTS_MAX for a regular index, or 1020 when the selected index is
                // 255; the label shows that count.
                Saturation = 2;
                Trans = ButtonStyles.ISB_LIGHT | ButtonStyles.ISB_CLICK | ButtonStyles.ISB_C4;
                if (CN.Objects.Info.Count >= AUT_OBJECTS_MAX && CN.objI != 255) {
                    Saturation = 8;
                    Trans = ButtonStyles.ISB_LIGHT | ButtonStyles.ISB_C1 | ButtonStyles.ISB_C2 | ButtonStyles.ISB_C4;
                } else if (CN.Objects.Info.Count >= 1020 && CN.objI == 255) {
                    Saturation = 8;
                    Trans = ButtonStyles.ISB_LIGHT | ButtonStyles.ISB_C1 | ButtonStyles.ISB_C2 | ButtonStyles.ISB_C4;
                }
                Btn(CN.UCID, Id, Trans, 46, 42, 12, 5, "^" + Saturation + "Add ^8(" + CN.Objects.Info.Count + ")");
                Id++;
            }
            } catch { LogError(MethodBase.GetCurrentMethod().Name); }
        }

        /// <summary>
        /// True when AUP already holds any start position; CanAdd uses this to allow only one.
        /// </summary>
        public bool Startposition() {
            return AUP.STARTPOSITION.Info.Count > 0;
        }

        /// <summary>
        /// Finish and Checkpoint1 to 3 scan AUP.CHECKPOINTS and compare the last two binary digits
        /// of Flags, equal to Flags &amp; 3: 00 finish, 01 first, 10 second, 11 third checkpoint.
        /// For example, 133 is 10000101, so it counts as checkpoint 1.
        /// </summary>
        public bool Finish() {
            bool B = false;
            for (byte i = 0; i < AUP.CHECKPOINTS.Info.Count; i++) {
                string Flag = Convert.ToString(AUP.CHECKPOINTS.Info.ElementAt(i).Flags, 2);
                Flag = Flag.Substring(Flag.Length - 2);
                // The scan runs through every entry and does not stop at the first match.
                if (Flag == "00") { B = true; }
            }
            return B;
        }

        /// <summary>
        /// Same scan as Finish, matching low bits 01.
        /// </summary>
        public bool Checkpoint1() {
            bool B = false;
            for (byte i = 0; i < AUP.CHECKPOINTS.Info.Count; i++) {
                string Flag = Convert.ToString(AUP.CHECKPOINTS.Info.ElementAt(i).Flags, 2);
                Flag = Flag.Substring(Flag.Length - 2);
                if (Flag == "01") { B = true; }
            }
            return B;
        }

        /// <summary>
        /// Same scan as Finish, matching low bits 10.
        /// </summary>
        public bool Checkpoint2() {
            bool B = false;
            for (byte i = 0; i < AUP.CHECKPOINTS.Info.Count; i++) {
                string Flag = Convert.ToString(AUP.CHECKPOINTS.Info.ElementAt(i).Flags, 2);
                Flag = Flag.Substring(Flag.Length - 2);
                if (Flag == "10") { B = true; }
            }
            return B;
        }

        /// <summary>
        /// Same scan as Finish, matching low bits 11.
        /// </summary>
        public bool Checkpoint3() {
            bool B = false;
            for (byte i = 0; i < AUP.CHECKPOINTS.Info.Count; i++) {
                string Flag = Convert.ToString(AUP.CHECKPOINTS.Info.ElementAt(i).Flags, 2);
                Flag = Flag.Substring(Flag.Length - 2);
                if (Flag == "11") { B = true; }
            }
            return B;
        }

        /// <summary>
        /// Starts from 1 and 4, then doubles the last entry four times, giving 1, 4, 8, 16, 32, 64;
        /// each call builds a fresh list.
        /// </summary>
        public List<short> GetMultiplier() {
            List<short> Multipliers = new List<short>();
            Multipliers.Add(1);
            Multipliers.Add(4);
            for (byte i = 2; i < 6; i++) {
                Multipliers.Add((short)(Multipliers.Last() * 2));
            }
            return Multipliers;
        }

        /// <summary>
        /// Returns whether an add may go ahead and messages the connection when it may not.
        /// </summary>
        public bool CanAdd(byte ucid, int amount, byte type) {
            Data CN = CNS[ucid];
            bool B = false;
            // Index below 192 with a flag of 128 or more is the range GetIndexFlag reads as start,
            // finish or checkpoint; such objects are only checked for uniqueness against AUP, and
            // amount and type are ignored.
            if (CN.objI < 192 && CN.objF >= 128) {
                if (
                    (CN.indexF == INDEXFLAG.START_POSITION && Startposition()) ||
                    (CN.indexF == INDEXFLAG.FINISH_LINE && Finish()) ||
                    (CN.indexF == INDEXFLAG.CHECKPOINT1 && Checkpoint1()) ||
                    (CN.indexF == INDEXFLAG.CHECKPOINT2 && Checkpoint2()) ||
                    (CN.indexF == INDEXFLAG.CHECKPOINT3 && Checkpoint3())) {
                    Mtc(CN.UCID, "Not possible : " + CN.indexF + " has already been added");
                } else {
                    B = true;
                }
            } else {
                // Type 0 checks amount against the marshall limit when objI is 255, otherwise
                // against the object limit; type 1 counts the pattern's marshalls and regular
                // objects and checks both limits.
                switch (type) {
                    case 0:
                        if (CN.objI == 255) {
                            // The limits are inclusive: if the maximum were 10 and the layout held
                            // 8, amount 2 would pass and 3 would fail.
                            if (!(GetMarshallsTotal() + amount > AUT_MARSHALLS_MAX)) {
                                B = true;
                            }
                        } else {
                            if (!(GetObjectsTotal() + amount > AUT_OBJECTS_MAX)) {
                                B = true;
                            }
                        }
                        break;
                    case 1:
                        byte TotalRegularObjects = 0;
                        byte TotalMarshalls = 0;
                        // Pattern entries with Index 255 count as marshalls; every other entry
                        // counts toward the regular object limit.
                        for (byte i = 0; i < CN.PatternOri.Info.Count; i++) {
                            if (CN.PatternOri.Info[i].Index == 255) {
                                TotalMarshalls++;
                            } else {
                                TotalRegularObjects++;
                            }
                        }
                        if (GetMarshallsTotal() + TotalMarshalls <= AUT_MARSHALLS_MAX && GetObjectsTotal() + TotalRegularObjects <= AUT_OBJECTS_MAX) {
                            B = true;
                        }
                        break;
                    case 2:
                        break;
                }
                if (!B) {
                    Mtc(CN.UCID, "Not possible : exceeds max amount of objects");
                }
            }
            return B;
        }

        /// <summary>
        /// Marshalls are the layout entries with Index 255; GetObjectsTotal counts the rest, so the
        /// two sum to GetAllObjectsTotal.
        /// </summary>
        public short GetMarshallsTotal() {
            short i = 0;
            foreach (ObjectInfo item in AUP.OBJECTS.Info) {
                if (item.Index == 255) {
                    i++;
                }
            }
            return i;
        }

        public short GetObjectsTotal() {
            short i = 0;
            foreach (ObjectInfo item in AUP.OBJECTS.Info) {
                if (item.Index != 255) {
                    i++;
                }
            }
            return i;
        }

        public short GetAllObjectsTotal() {
            return (short)(AUP.OBJECTS.Info.Count);
        }

        /// <summary>
        /// The object limit grows by one for every marshall in the layout, so 3 marshalls give
        /// AUT_OBJECTS_MAX + 3.
        /// </summary>
        public short GetObjectsLimit() {
            short i = AUT_OBJECTS_MAX;
            foreach (ObjectInfo item in AUP.OBJECTS.Info) {
                if (item.Index == 255) {
                    i++;
                }
            }
            return i;
        }

        /// <summary>
        /// Spare counts go negative when the layout already holds more than the maximum.
        /// </summary>
        public short GetObjectsSpares() {
            return (short)(AUT_OBJECTS_MAX - GetObjectsTotal());
        }

        public short GetMarshallsSpares() {
            return (short)(AUT_MARSHALLS_MAX - GetMarshallsTotal());
        }

        /// <summary>
        /// START_POSITION is also the fallback result: it is returned for indexes 192 to 254 and
        /// for any index below 192 with a flag under 128.
        /// </summary>
        public INDEXFLAG GetIndexFlag(byte I, byte F) {
            INDEXFLAG indexflag = INDEXFLAG.START_POSITION;
            if (I >= 192) {
                if (I == 255) {
                    // A flag of 128 or more always has eight binary digits, so taking the last two
                    // stays in range; those digits equal F & 3.
                    if (F >= 128) {
                        string flag = Convert.ToString(F, 2);
                        flag = flag.Substring(flag.Length - 2);
                        switch (flag) {
                            case "00":
                                indexflag = INDEXFLAG.INVISIBLE;
                                break;
                            case "01":
                                indexflag = INDEXFLAG.MARSHALL;
                                break;
                            case "10":
                                indexflag = INDEXFLAG.POINT_LEFT;
                                break;
                            case "11":
                                indexflag = INDEXFLAG.POINT_RIGHT;
                                break;
                        }
                    } else {
                        // Index 255 with a flag under 128 is a route checker.
                        indexflag = INDEXFLAG.ROUTE_CHECKER;
                    }
                }
            } else {
                if (F >= 128) {
                    // Exactly 128 is a start position, although its low bits 00 would otherwise
                    // read as a finish line; GetStartFlagValue uses 132 for the finish instead.
                    if (F == 128) {
                        indexflag = INDEXFLAG.START_POSITION;
                    } else {
                        string flag = Convert.ToString(F, 2);
                        flag = flag.Substring(flag.Length - 2);
                        switch (flag) {
                            case "00":
                                indexflag = INDEXFLAG.FINISH_LINE;
                                break;
                            case "01":
                                indexflag = INDEXFLAG.CHECKPOINT1;
                                break;
                            case "10":
                                indexflag = INDEXFLAG.CHECKPOINT2;
                                break;
                            case "11":
                                indexflag = INDEXFLAG.CHECKPOINT3;
                                break;
                        }
                    }
                }
            }
            return indexflag;
        }

        /// <summary>
        /// Gives the flag byte for each kind: 128 plus the two-bit code GetIndexFlag reads back,
        /// with an extra 4 for finish and checkpoints. CHECKPOINT1 is 133, whose low bits 01 map
        /// back to CHECKPOINT1, and any kind not listed gives 0.
        /// </summary>
        public byte GetStartFlagValue(INDEXFLAG IF) {
            byte FV = 0;
            switch (IF) {
                case INDEXFLAG.START_POSITION:
                    FV = 128;
                    break;
                case INDEXFLAG.ROUTE_CHECKER:
                    // A route checker's flag is 4, under 128, which GetIndexFlag reads as
                    // ROUTE_CHECKER for index 255; RadiusToMeters halves it to 2.
                    FV = 1 * 2 * 2;
                    break;
                case INDEXFLAG.INVISIBLE:
                    FV = 128;
                    break;
                case INDEXFLAG.MARSHALL:
                    FV = 128 + 1;
                    break;
                case INDEXFLAG.POINT_LEFT:
                    FV = 128 + 2;
                    break;
                case INDEXFLAG.POINT_RIGHT:
                    FV = 128 + 3;
                    break;
                case INDEXFLAG.FINISH_LINE:
                    FV = 128 + 4;
                    break;
                case INDEXFLAG.CHECKPOINT1:
                    FV = 128 + 5;
                    break;
                case INDEXFLAG.CHECKPOINT2:
                    FV = 128 + 6;
                    break;
                case INDEXFLAG.CHECKPOINT3:
                    FV = 128 + 7;
                    break;
            }
            return FV;
        }

        /// <summary>
        /// A route checker's size is its flag halved. For other kinds, the kind's two-bit code and
        /// the 128 bit are taken off and the rest halved, so a CHECKPOINT1 flag of 137 gives (137 -
        /// 1 - 128) / 2 = 4. Flags below 132 give 0 for those kinds, and byte division drops any
        /// remainder.
        /// </summary>
        public byte RadiusToMeters(byte flag, INDEXFLAG indexflag) {
            byte SF = 0;
            byte I = 0;
            if (indexflag == INDEXFLAG.ROUTE_CHECKER) {
                SF = (byte)(flag / 2);
            } else {
                switch (indexflag) {
                    case INDEXFLAG.INVISIBLE:
                        I = 0;
                        break;
                    case INDEXFLAG.MARSHALL:
                        I = 1;
                        break;
                    case INDEXFLAG.POINT_LEFT:
                        I = 2;
                        break;
                    case INDEXFLAG.POINT_RIGHT:
                        I = 3;
                        break;
                    case INDEXFLAG.FINISH_LINE:
                        I = 0;
                        break;
                    case INDEXFLAG.CHECKPOINT1:
                        I = 1;
                        break;
                    case INDEXFLAG.CHECKPOINT2:
                        I = 2;
                        break;
                    case INDEXFLAG.CHECKPOINT3:
                        I = 3;
                        break;
                }
                if (flag >= 132) {
                    SF = (byte)((flag - I - 128) / 2);
                }
            }
            return SF;
        }

        /// <summary>
        /// Sends a delete for the newest amount entries of the connection's Objects list, newest
        /// first, and leaves CN.Objects itself unchanged.
        /// </summary>
        public void DelObjects(byte ucid, byte amount) {
            try {
            Data CN = CNS[ucid];
            int I = -1;
            if (!(amount > CN.Objects.Info.Count)) {
                I = CN.Objects.Info.Count - 1 - amount;
            }
            IS_AXM IS_AXM = new IS_AXM { PMOAction = ActionFlags.PMO_DEL_OBJECTS };
            int i = (CN.Objects.Info.Count - 1);
            for (; i > I; i--) {
                IS_AXM.Info.Add(CN.Objects.Info[i]);
            }
            Axm2(CN.UCID, IS_AXM);
            } catch { LogError(MethodBase.GetCurrentMethod().Name); }
        }

        /// <summary>
        /// Type 0 adds a run of single objects, type 1 re-places the stored pattern, and type 2
        /// adds guard rail pairs.
        /// </summary>
        public void AddObjects(byte ucid, int Amount, byte type) {
            try {
            Data CN = CNS[ucid];
            IS_AXM IS_AXM = new IS_AXM { PMOAction = ActionFlags.PMO_ADD_OBJECTS };
            switch (type) {
                #region Object
                case 0:
                    // The run starts from the cursor but works on copies, so the cursor fields
                    // stay put; only objXindexer and objYindexer are rewritten.
                    bool Identical = false;
                    short objXTemp = CN.objX;
                    short objYTemp = CN.objY;
                    sbyte objZTemp = CN.objZ;
                    byte objHTemp = CN.objH;
                    for (int i = 0; i < Amount; i++) {
                        // Aligners 1 and 2 step by ObjectW, and 3 and 4 by ObjectL, at the heading
                        // reached so far, so a nonzero objHindexer bends the run; any other
                        // aligner reuses the indexers already stored.
                        switch (CN.ObjectAlligner) {
                            case 1:
                            case 2:
                                CN.objXindexer = GetNewObjX(CN.ObjectW, objHTemp, CN.ObjectAlligner);
                                CN.objYindexer = GetNewObjY(CN.ObjectW, objHTemp, CN.ObjectAlligner);
                                break;
                            case 3:
                            case 4:
                                CN.objXindexer = GetNewObjX(CN.ObjectL, objHTemp, CN.ObjectAlligner);
                                CN.objYindexer = GetNewObjY(CN.ObjectL, objHTemp, CN.ObjectAlligner);
                                break;
                        }
                        objXTemp += CN.objXindexer;
                        objYTemp += CN.objYindexer;
                        objZTemp += CN.objZindexer;
                        // Byte and sbyte sums wrap in the default unchecked context, so
                        // objHindexer 250 turns the heading back by 6.
                        objHTemp += CN.objHindexer;
                        // Once a generated position exactly matches an existing object's X and Y,
                        // no more objects are queued and the packet is never sent, so the whole
                        // run is dropped.
                        if (!Identical) {
                            if (CN.Objects.Info.Count > 0) {
                                Identical = IdenticalXY(CN.UCID, objXTemp, objYTemp);
                            }
                            IS_AXM.Info.Add(new ObjectInfo {
                                X = objXTemp,
                                Y = objYTemp,
                                Zchar = objZTemp,
                                Heading = objHTemp,
                                Index = CN.objI,
                                Flags = CN.objF
                            });
                        }
                    }
                    if (!Identical) {
                        Axm2(CN.UCID, IS_AXM);
                    }
                    break;
                #endregion
                #region Pattern
                case 1:
                    // The pattern moves one object length from the cursor along the aligner. xDeff
                    // and yDeff are the offset from the first entry to that spot, and every entry
                    // is shifted by it, so their relative layout is kept. For example, first X 100
                    // and new objX 130 give xDeff -30, so an entry at 120 lands at 150.
                    if (CN.PatternOri.Info.Count > 0) {
                        CN.objX += GetNewObjX(GetObjectLength(CN.objI), CN.objH, CN.ObjectAlligner);
                        CN.objY += GetNewObjY(GetObjectLength(CN.objI), CN.objH, CN.ObjectAlligner);
                        short xDeff = 0, yDeff = 0;
                        // Amount must not exceed the PatternOri count; a larger value throws on
                        // the index before anything is sent, and the catch logs it.
                        for (byte i = 0; i < Amount; i++) {
                            ObjectInfo info;
                            if (i == 0) {
                                xDeff = (short)(CN.PatternOri.Info[i].X - CN.objX);
                                yDeff = (short)(CN.PatternOri.Info[i].Y - CN.objY);
                                info = new ObjectInfo {
                                    X = CN.objX,
                                    Y = CN.objY,
                                    Zchar = CN.PatternOri.Info[i].Zchar,
                                    Heading = CN.PatternOri.Info[i].Heading,
                                    Index = CN.PatternOri.Info[i].Index,
                                    Flags = CN.PatternOri.Info[i].Flags,
                                };
                            } else {
                                info = new ObjectInfo {
                                    X = (short)(CN.PatternOri.Info[i].X - xDeff),
                                    Y = (short)(CN.PatternOri.Info[i].Y - yDeff),
                                    Zchar = CN.PatternOri.Info[i].Zchar,
                                    Heading = CN.PatternOri.Info[i].Heading,
                                    Index = CN.PatternOri.Info[i].Index,
                                    Flags = CN.PatternOri.Info[i].Flags,
                                };
                            }
                            IS_AXM.Info.Add(info);
                        }
                        Axm2(CN.UCID, IS_AXM);
                        // Both pattern lists are rebuilt from what was sent, each entry as its own
                        // new ObjectInfo, so the next call starts from the new spot.
                        CN.PatternOri.Info.Clear();
                        CN.Pattern.Info.Clear();
                        for (byte i = 0; i < IS_AXM.Info.Count; i++) {
                            CN.PatternOri.Info.Add(new ObjectInfo {
                                X = IS_AXM.Info[i].X,
                                Y = IS_AXM.Info[i].Y,
                                Zchar = IS_AXM.Info[i].Zchar,
                                Heading = IS_AXM.Info[i].Heading,
                                Index = IS_AXM.Info[i].Index,
                                Flags = IS_AXM.Info[i].Flags,
                            });
                            CN.Pattern.Info.Add(new ObjectInfo {
                                X = IS_AXM.Info[i].X,
                                Y = IS_AXM.Info[i].Y,
                                Zchar = IS_AXM.Info[i].Zchar,
                                Heading = IS_AXM.Info[i].Heading,
                                Index = IS_AXM.Info[i].Index,
                                Flags = IS_AXM.Info[i].Flags,
                            });
                        }
                        // Step sizes reset to the selected index's size, which need not match any
                        // pattern entry.
                        CN.ObjectW = GetObjectWidth(CN.objI);
                        CN.ObjectL = GetObjectLength(CN.objI);
                    } else {
                        Mtc(CN.UCID, "Error, no pattern selected");
                    }
                    break;
                #endregion
                #region Guard Rail
                case 2:
                    bool IdenticalGR = false;
                    short objGRXTemp = CN.objX;
                    short objGRYTemp = CN.objY;
                    sbyte objGRZTemp = CN.objZ;
                    byte objGRHTemp = CN.objH;
                    // Each pass adds two objects, so Amount is halved with the remainder dropped:
                    // 5 gives two pairs, and 1 gives none.
                    for (byte i = 0; i < (Amount / 2); i++) {
                        switch (CN.ObjectAlligner) {
                            case 1:
                            case 2:
                                CN.objXindexer = GetNewObjX(CN.ObjectW, objGRHTemp, CN.ObjectAlligner);
                                CN.objYindexer = GetNewObjY(CN.ObjectW, objGRHTemp, CN.ObjectAlligner);
                                break;
                            case 3:
                            case 4:
                                CN.objXindexer = GetNewObjX(CN.ObjectL, objGRHTemp, CN.ObjectAlligner);
                                CN.objYindexer = GetNewObjY(CN.ObjectL, objGRHTemp, CN.ObjectAlligner);
                                break;
                        }
                        objGRXTemp += CN.objXindexer;
                        objGRYTemp += CN.objYindexer;
                        objGRZTemp += CN.objZindexer;
                        objGRHTemp += CN.objHindexer;
                        if (!IdenticalGR) {
                            if (CN.Objects.Info.Count > 0) {
                                IdenticalGR = IdenticalXY(CN.UCID, objGRXTemp, objGRYTemp);
                            }
                            IS_AXM.Info.Add(new ObjectInfo {
                                X = objGRXTemp,
                                Y = objGRYTemp,
                                Zchar = objGRZTemp,
                                Heading = objGRHTemp,
                                Index = CN.objI,
                                Flags = CN.objF,
                            });
                            // The partner object sits 10 units from the first at right angles to
                            // the step: left steps pair with 'U', right with 'D', up with 'R' and
                            // down with 'L'.
                            KeyValuePair<short, short> KVPST;
                            switch (CN.ObjectAlligner) {
                                case 1:
                                    KVPST = GetNewXY(objGRXTemp, objGRYTemp, 10, objGRHTemp, 'U');
                                    break;
                                case 2:
                                    KVPST = GetNewXY(objGRXTemp, objGRYTemp, 10, objGRHTemp, 'D');
                                    break;
                                case 3:
                                    KVPST = GetNewXY(objGRXTemp, objGRYTemp, 10, objGRHTemp, 'R');
                                    break;
                                case 4:
                                    KVPST = GetNewXY(objGRXTemp, objGRYTemp, 10, objGRHTemp, 'L');
                                    break;
                                default:
                                    KVPST = GetNewXY(objGRXTemp, objGRYTemp, 10, objGRHTemp, 'U');
                                    break;
                            }
                            // Index 121 always uses 'U' and turns the partner by 128, half the
                            // byte heading range.
                            if (CN.objI == 121) {
                                KVPST = GetNewXY(objGRXTemp, objGRYTemp, 10, objGRHTemp, 'U');
                                IS_AXM.Info.Add(new ObjectInfo {
                                    X = KVPST.Key,
                                    Y = KVPST.Value,
                                    Zchar = objGRZTemp,
                                    Heading = (byte)(objGRHTemp - 128),
                                    Index = CN.objI,
                                    Flags = CN.objF,
                                });
                            } else {
                                IS_AXM.Info.Add(new ObjectInfo {
                                    X = KVPST.Key,
                                    Y = KVPST.Value,
                                    Zchar = objGRZTemp,
                                    Heading = objGRHTemp,
                                    Index = CN.objI,
                                    Flags = CN.objF,
                                });
                            }
                        }
                    }
                    // Unlike the single-object case, a successful rail moves the cursor to the
                    // last rail position and appends every queued object to CN.Objects.
                    if (!IdenticalGR) {
                        CN.objX = objGRXTemp;
                        CN.objY = objGRYTemp;
                        CN.objZ = objGRZTemp;
                        CN.objH = objGRHTemp;
                        foreach (var item in IS_AXM.Info) {
                            CN.Objects.Info.Add(item);
                        }
                        Axm2(CN.UCID, IS_AXM);
                    }
                    break;
                    #endregion
            }
            } catch { LogError(MethodBase.GetCurrentMethod().Name); }
        }

        public void ModifyAltitude(byte ucid, byte type) {
            try {
            Data CN = CNS[ucid];
            // The step is AutocrossMultiplier in Zchar units, negated when RightClick is set; type
            // 0 acts on the newest object and type 1 on the selected pattern.
            int Zedit = CN.AutocrossMultiplier;
            if (CN.RightClick) {
                Zedit = -Zedit;
            }
            switch (type) {
                case 0:
                    // The delete is built and sent while Zchar still holds the old height, then
                    // the raised copy is added; an empty list makes Last() throw, and the catch
                    // logs it.
                    ObjectInfo lastObject = CN.Objects.Info.Last();
                    IS_AXM DelAXM = new IS_AXM { PMOAction = ActionFlags.PMO_DEL_OBJECTS };
                    DelAXM.Info.Add(CN.Objects.Info.Last());
                    Axm2(CN.UCID, DelAXM);
                    // The sbyte cast wraps when the sum leaves -128 to 127.
                    lastObject.Zchar = (sbyte)(lastObject.Zchar + Zedit);
                    IS_AXM AddAXM = new IS_AXM { PMOAction = ActionFlags.PMO_ADD_OBJECTS };
                    AddAXM.Info.Add(lastObject);
                    Axm2(CN.UCID, AddAXM);
                    break;
                case 1:
                    if (CN.Pattern.Info.Count > 0) {
                        // IS_AXM is the same packet object as CN.Pattern, so one packet is sent as
                        // a delete, raised, and resent as an add; PatternOri must hold at least as
                        // many entries as Pattern.
                        IS_AXM IS_AXM = CN.Pattern;
                        IS_AXM.PMOAction = ActionFlags.PMO_DEL_OBJECTS;
                        Axm2(CN.UCID, IS_AXM);
                        for (byte i = 0; i < CN.Pattern.Info.Count; i++) {
                            CN.Pattern.Info[i].Zchar += (sbyte)Zedit;
                            CN.PatternOri.Info[i].Zchar += (sbyte)Zedit;
                        }
                        CN.Pattern.PMOAction = ActionFlags.PMO_ADD_OBJECTS;
                        Axm2(CN.UCID, CN.Pattern);
                    } else {
                        Mtc(CN.UCID, "^7Error. You can't move PatternObjects because you haven't selected any.");
                    }
                    break;
            }
            } catch { LogError(MethodBase.GetCurrentMethod().Name); }
        }

        /// <summary>X step of a length along the aligner direction (1 left, 2 right, 3 up, 4 down) at that heading</summary>
        public short GetNewObjX(short length, byte heading, byte direction) {
            // 0.017453292519943295 is pi/180, so angle is HeadingToDegrees(heading) in radians. At
            // angle 0, left is (length, 0) and up is (0, -length); right and down are their
            // negatives, any other direction gives 0, and the short cast truncates toward zero.
            double angle = 0.017453292519943295 * heading / AUT_HEADING_TO_DOUBLE;
            switch (direction) {
                case 1: return (short)(length * Math.Cos(angle));
                case 2: return (short)(-length * Math.Cos(angle));
                case 3: return (short)(length * Math.Sin(angle));
                case 4: return (short)(-length * Math.Sin(angle));
            }
            return 0;
        }

        /// <summary>Y step of a length along the aligner direction (1 left, 2 right, 3 up, 4 down) at that heading</summary>
        public short GetNewObjY(short length, byte heading, byte direction) {
            // Together with GetNewObjX, each direction gives a full-length step: left (cos, sin),
            // right (-cos, -sin), up (sin, -cos), down (-sin, cos).
            double angle = 0.017453292519943295 * heading / AUT_HEADING_TO_DOUBLE;
            switch (direction) {
                case 1: return (short)(length * Math.Sin(angle));
                case 2: return (short)(-length * Math.Sin(angle));
                case 3: return (short)(-length * Math.Cos(angle));
                case 4: return (short)(length * Math.Cos(angle));
            }
            return 0;
        }

        /// <summary>The point at that distance from X/Y, direction 'L', 'R', 'U' or 'D'</summary>
        public KeyValuePair<short, short> GetNewXY(short x, short y, short distance, byte heading, char direction) {
            // L, R, U and D become aligners 1 to 4; any other char gives IndexOf -1, aligner 0,
            // and so the same point back.
            byte aligner = (byte)("LRUD".IndexOf(direction) + 1);
            return new KeyValuePair<short, short>((short)(x + GetNewObjX(distance, heading, aligner)), (short)(y + GetNewObjY(distance, heading, aligner)));
        }

        /// <summary>Width of an object, 16 = 1 metre</summary>
        public short GetObjectWidth(byte index) {
            // The first AUX_OBJECTS entry with a matching INDEX wins; an unknown index gives 0, so
            // steps by that size don't move.
            foreach (OBJECT obj in AUX_OBJECTS) {
                if (obj.INDEX == index) { return (short)Math.Round(obj.WIDTH * 16); }
            }
            return 0;
        }

        /// <summary>Length of an object, 16 = 1 metre</summary>
        public short GetObjectLength(byte index) {
            // Same lookup as GetObjectWidth, using LENGTH.
            foreach (OBJECT obj in AUX_OBJECTS) {
                if (obj.INDEX == index) { return (short)Math.Round(obj.LENGTH * 16); }
            }
            return 0;
        }

        public bool IdenticalXY(byte ucid, short x, short y) {
            // Only X and Y are compared, so an object at another height still matches; the search
            // covers the connection's own Objects list, not AUP.
            return CNS[ucid].Objects.Info.Any(o => o.X == x && o.Y == y);
        }

        public double HeadingToDegrees(byte heading) {
            // GetNewObjX and GetNewObjY convert this result to radians, and the HUD shows 180
            // minus its absolute value.
            return heading / AUT_HEADING_TO_DOUBLE;
        }
    }
}
