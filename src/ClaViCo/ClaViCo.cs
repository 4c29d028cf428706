/*
 * Runs an InSim client for a Live for Speed server: the constructor reads or creates the settings
 * file, binds one handler per packet type, connects, and then blocks reading console lines to
 * broadcast to all players. Per-connection state lives in CNS and a connection-to-player map in
 * IDS, and packet handlers find players through Get. Every button, message and packet helper sends
 * through the single static InSim field, so a new instance that reassigns it redirects all later
 * sends. Admin chat commands pass through GetMsoData, which splits the command from its data
 * before Commands dispatches it. A reinit or a closed connection builds a fresh ClaViCo, which
 * repeats the whole start-up.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using InSimDotNet;
using InSimDotNet.Packets;
using InSimDotNet.ClaViCo;

namespace ClaViCo
{
	partial class ClaViCo
	{
        #region INIT
        //--------------------------------------------------------------------------NAME
        const string NAME       = "ClaViCo";        //insim name (8) and final part of the filename
        const string VERSION    = "V2.0";           //start of the filename
        const string BUILD      = "2.0.2";          //this gets displayed on the outsimgauge
        const string STATUS     = "Alpha";          //this gets displayed on the outsimgauge
        const string AUTHOR     = "lanvavel";
        const string LIBRARY    = "InSim.NET by DarkTimes";
        const string PROTOCOL   = "Scawen Roberts";
        //------------------------------------------------------------------------LECELS
        const ButtonStyles DARK   = ButtonStyles.ISB_DARK;
        const ButtonStyles LIGHT  = ButtonStyles.ISB_LIGHT;
        const ButtonStyles CLICK  = ButtonStyles.ISB_CLICK;
        const ButtonStyles C1     = ButtonStyles.ISB_C1;
        const ButtonStyles C2     = ButtonStyles.ISB_C2;
        const ButtonStyles C4     = ButtonStyles.ISB_C4;
        /// <summary>
        /// C5 to C7 OR the colour bits together so each numeric value matches its name, since C1,
        /// C2 and C4 are the bits 1, 2 and 4: 1|4 = 5, 2|4 = 6, 1|2|4 = 7.
        /// </summary>
        const ButtonStyles C5     = ButtonStyles.ISB_C1 | ButtonStyles.ISB_C4;
        const ButtonStyles C6     = ButtonStyles.ISB_C2 | ButtonStyles.ISB_C4;
        const ButtonStyles C7     = ButtonStyles.ISB_C1 | ButtonStyles.ISB_C2 | ButtonStyles.ISB_C4;
        const ButtonStyles LEFT   = ButtonStyles.ISB_LEFT;
        const ButtonStyles RIGHT  = ButtonStyles.ISB_RIGHT;
        //---------------------------------------
        const string File_Settings = "SETTINGS.txt";
        /// <summary>
        /// Relative paths, so the files and folders are resolved against the process working
        /// directory.
        /// </summary>
        const string File_Errors   = "errors.txt";
        const string Directory_Layouts   = "layouts";
        const string Directory_Patterns  = "patterns";
        //---------------------------------------AUTOCROSS
        const byte OBJECTPATH_INDEX = 55;
        const byte OBJECTPATH_FLAG = 3;
        const sbyte OBJECTPATH_Z = 127;
        const byte AUTOCROSS_TWIN_DISTANCE = 10;
        const bool AUTOCROSS_AUTO_2NDOBJECT_TEST = false;
        public const byte AUT_MULTIPLIER_LENGTH = 6;
        public const byte AUT_MULTIPLIER_INDEX = 4;
        public const byte AUT_MULTIPLIER_RIGHTCLICK_BOOST = 3;
        public const short AUT_MULTIPLIER_TURBO = 100;
        public const byte AUT_MAX_LAYOUTS = 43;
        public const byte AUT_MAX_PATTERNS = 27;
        public const short AUT_OBJECTS_MAX = 900;
        public const short AUT_MARSHALLS_MAX = 120;
        public const byte AUT_PACKET_MAX = 30;
        public const double AUT_HEADING_TO_DOUBLE = 0.7111111111111111;
        public const string AUT_SUBMENU_COLORCHAR = "^K¡á";
        public const byte AUT_PATTERN_BUMPER = 5;
        public const double AUT_CHECKPOINTS_LENGTH_IN_METERS = 2d;
        public static List<OBJECT> AUX_OBJECTS;
        //---------------------------------------
        static InSim ins = new InSim();
        ICP icp = new ICP();
        /// <summary>
        /// Per-connection state keyed by connection ID; most methods index it directly and throw
        /// KeyNotFoundException for an unknown ID, which their catch blocks turn into a log line.
        /// </summary>
        Dictionary<byte, Data> CNS = new Dictionary<byte, Data>(); //CNS: ReqI, UCID, LName, PName, Admin, Result
        /// <summary>
        /// Get reads the keys as connection IDs and the values as player IDs, and uses this map
        /// only as a fallback when no CNS entry matches.
        /// </summary>
        Dictionary<byte, byte> IDS = new Dictionary<byte, byte>(); //IDS: ReqI, PLID
        Para PAR = new Para();
        ServerPara SEP = new ServerPara();
        AutocrossPara AUP = new AutocrossPara();
        /// <summary>
        /// Building the instance does all the work, because the constructor only returns after an
        /// exception.
        /// </summary>
        public static void Main() {
            ClaViCo c = new ClaViCo();
        }
        /// <summary> Initializes In-Sim and should reinit the engine. </summary>
        public ClaViCo()
        {
            // Any exception here, from bad settings, a failed connect or the console loop, lands
            // in the catch below, which logs it and waits for a key.
            try
            {
                //-----------------------
                #region SETTINGS
                if (!File.Exists(File_Settings))
                {
                    // With no settings file, fixed defaults are used and written out, so the file
                    // exists from the next start on.
                    icp.ADMIN = "password";
                    icp.HOST = "127.0.0.1";
                    icp.PORT = 29999;
                    icp.INTERVAL = 100;
                    icp.AFFIX = '!';
                    SaveSettings();
                }
                else {
                    // Lines starting with "//" are skipped, and the others are matched with
                    // Contains, so the "/admin=" form written by SaveSettings still matches
                    // "admin=".
                    string[] lines = System.IO.File.ReadAllLines(File_Settings);
                    string entry;
                    foreach (string line in lines) {
                        if (!line.StartsWith("//")) {
                            if (line.Contains("=")) {                                
                                // The value is taken from the first '=' onward, and Trim then
                                // drops the '=' at the ends: "/port=29999" gives "=29999", then
                                // "29999".
                                entry = line.Substring(line.IndexOf('=')).Trim('=');                                
                                if (line.Contains("admin="))     { icp.ADMIN  = entry; }
                                if (line.Contains("host="))      { icp.HOST   = entry; }
                                // Convert throws on a non-numeric or out-of-range value, which
                                // aborts start-up through the outer catch.
                                if (line.Contains("port="))      { icp.PORT  = Convert.ToUInt16(entry); }                            
                                if (line.Contains("interval="))  { icp.INTERVAL = Convert.ToUInt16(entry); }
                                if (line.Contains("affix="))     { icp.AFFIX = Convert.ToChar(entry); }
                            }
                        }                        
                    }
                }
                #endregion
                //-----------------------
                ins = new InSim();
                // PAR is rebuilt on each start, so its UPTIME value belongs to this instance.
                PAR = new Para();
                //-----------------------
                CNS.Clear();
                // Both maps start empty, so they fill again from the packets of the new
                // connection.
                IDS.Clear();
                // The handlers are bound before Initialize so that no packet arriving right after
                // the connect is missed.
                ins.Bind<IS_NCN>(new_NCN);
                ins.Bind<IS_NPL>(new_NPL);
                ins.Bind<IS_PLL>(new_PLL);
                ins.Bind<IS_PLP>(new_PLP);
                ins.Bind<IS_CNL>(new_CNL);
                ins.Bind<IS_ISM>(new_ISM);
                ins.Bind<IS_ACR>(new_ACR);
                ins.Bind<IS_AXI>(new_AXI);
                ins.Bind<IS_AXM>(new_AXM);
                ins.Bind<IS_BFN>(new_BFN);
                ins.Bind<IS_BTC>(new_BTC);
                ins.Bind<IS_BTT>(new_BTT);
                ins.Bind<IS_CON>(new_CON);
                ins.Bind<IS_CPR>(new_CPR);
                ins.Bind<IS_CRS>(new_CRS);
                ins.Bind<IS_LAP>(new_LAP);
                ins.Bind<IS_MCI>(new_MCI);
                ins.Bind<IS_MSO>(new_MSO);
                ins.Bind<IS_PEN>(new_PEN);
                ins.Bind<IS_PIT>(new_PIT);
                ins.Bind<IS_PLA>(new_PLA);
                ins.Bind<IS_PSF>(new_PSF);
                ins.Bind<IS_STA>(new_STA);
                ins.Bind<IS_VER>(new_VER);
                ins.Bind<IS_VTN>(new_VTN);
                ins.Bind<IS_OBH>(new_OBH);
                // These flags request MCI and CON packets and OBH, AXM load and AXM edit reports,
                // which the bound handlers consume.
                icp.FLAGS = InSimFlags.ISF_MCI | InSimFlags.ISF_CON | InSimFlags.ISF_OBH | InSimFlags.ISF_AXM_LOAD | InSimFlags.ISF_AXM_EDIT;
                // Initialize connects and starts receiving; it throws if the server cannot be
                // reached, which ends in the catch below.
                ins.Initialize(new InSimSettings {
                    Port = icp.PORT,
                    Admin = icp.ADMIN,
                    Host = icp.HOST,
                    Prefix = icp.AFFIX,
                    IName = NAME,
                    Interval = icp.INTERVAL,
                    Flags = icp.FLAGS
                });

                // The events are hooked after connecting, so a failure during Initialize itself is
                // reported only through the catch.
                ins.Disconnected += new EventHandler<DisconnectedEventArgs>(insim_Disconnected);
                ins.InSimError += new EventHandler<InSimErrorEventArgs>(ins_InSimError);

                // loop until application is closed
                while (true)
                {
                    // The loop never ends on its own; it either sleeps or waits for the next line.
                    string cmd = Console.ReadLine();
                    // A null line means standard input has closed, so the thread sleeps forever
                    // and the InSim connection keeps running.
                    if (cmd == null) { System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite); }

                    // Lines that do not start with "!" are broadcast to everyone, prefixed with
                    // the server host name.
                    if (cmd.StartsWith("!"))
                    {
                        // For "!reinit", Split gives "" and "reinit", so index 1 is the command
                        // word; a bare "!" yields "" and matches nothing.
                        switch (cmd.Split('!')[1])
                        {
                            case "reinit":
                                break;
                        }
                    }
                    else Mtc2(SEP.HOSTNAME + "^7 : ^2" + cmd);
                }
            }
            catch (Exception e)
            {
                // Only the exception message is logged; the hints below list common causes and are
                // not derived from the error.
                LogError(e.Message);
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("Error, ClaViCo could not connect, possible reasons:");
                Console.WriteLine("-> LFS dedi was not found");
                Console.WriteLine("-> SETTINGS file is not setup correctly");
                Console.WriteLine("-> Port(s) are blocked");
                Console.ReadKey();
            }
        }

        #endregion
        //--------------------------
        #region CONSOLE
        /// <summary>
        /// Get the connection ID of a player through his Player ID 
        /// </summary>
        /// <param name="plid">player ID</param>
        /// <param name="packet">For debug (then mute)</param>
        /// <returns></returns>
        public byte Get(byte plid, string packet)
        {
            // Searches CNS for a connection whose PLID matches; if several match, the last one in
            // enumeration order wins.
            try {
                byte result = 0;
                // Every entry is scanned without breaking out, so the whole map is always walked.
                foreach (byte ucid in CNS.Keys)
                {
                    if (CNS[ucid].PLID == plid)
                    {
                        result = ucid;
                    }
                }

                // Zero also means not found, so a real match on connection 0 runs the fallback and
                // the logging as well.
                if (result == 0)
                {                    
                    LogError("GetByCns (" + packet + "): " + plid);
                    // The fallback scans IDS for a value equal to plid and returns its key, again
                    // keeping the last match.
                    foreach (byte ucid in IDS.Keys)
                    {
                        if (IDS[ucid] == plid)
                        {
                            result = ucid;
                            LogError("GetByIds (" + packet + "): " + plid);
                        }
                    }                                 
                }
                // A plid of 0 is logged even when a connection was found.
                if (result == 0 || plid == 0)
                {
                    LogError("GetByCns2 (" + packet + "): " + plid);
                }

                return result;
            }
            catch
            {            
                // Returns 0 on any exception, the same value as not found.
                LogError("Get: " + plid);
                return 0;
            }
        }
        /// <summary>
        /// All button helpers use ReqI 255 because InSim requires a nonzero ReqI on IS_BTN; the
        /// ClickID identifies the button for later updates, clicks and deletion.
        /// </summary>
        public void Btn(byte ucid, byte id, ButtonStyles bs, byte t, byte l, byte w, byte h, string msg)
        {
            ins.Send(new IS_BTN { ReqI = 255, UCID = ucid, ClickID = id, BStyle = bs, T = t, L = l, W = w, H = h, Text = msg });
        }
        public void Btn2(byte ucid, byte id, ButtonStyles bs, byte t, byte l, byte w, byte h, string msg)
        {
            // Inst 128 is the InSim flag that keeps the button shown on every screen.
            ins.Send(new IS_BTN { ReqI = 255, UCID = ucid, ClickID = id, Inst = 128, BStyle = bs, T = t, L = l, W = w, H = h, Text = msg });
        }
        /// <summary>
        /// Btn3 takes Inst and TypeIn explicitly; a nonzero TypeIn lets the player type up to that
        /// many characters, with the caption shown in the input box.
        /// </summary>
        public void Btn3(byte ucid, byte id, byte inst, byte typein, string caption, ButtonStyles bs, byte t, byte l, byte w, byte h, string msg)
        {
            ins.Send(new IS_BTN { ReqI = 255, UCID = ucid, ClickID = id, Inst = inst, TypeIn = typein, Caption = caption, BStyle = bs, T = t, L = l, W = w, H = h, Text = msg });
        }
        /// <summary>
        /// Btt is Btn3 without Inst, used for type-in buttons such as the bubble scroller area.
        /// </summary>
        public void Btt(byte ucid, byte id, byte typein, string caption, ButtonStyles bs, byte t, byte l, byte w, byte h, string msg)
        {
            ins.Send(new IS_BTN { ReqI = 255, UCID = ucid, ClickID = id, TypeIn = typein, Caption = caption, BStyle = bs, T = t, L = l, W = w, H = h, Text = msg });
        }
        /// <summary>
        /// Deletes one button by its ClickID for this connection.
        /// </summary>
        public void Bfn(byte ucid, byte id)
        {
            ins.Send(new IS_BFN { ReqI = 255, UCID = ucid, ClickID = id });
        }
        public void Bfn2(byte ucid)
        {
            Data d = CNS[ucid];
            // BFN_CLEAR removes all of this connection's buttons, so SubMenu and BtnBox are reset
            // to match the empty screen.
            ins.Send(new IS_BFN { ReqI = 255, UCID = d.UCID, SubT = ButtonFunction.BFN_CLEAR });
            d.SubMenu = 0;
            d.BtnBox = 0;
        }
        /// <summary>Send a console command to the server</summary>
        public void Cmd(string cmd)
        {
            // Sends the raw string as a command to the server.
            ins.Send(cmd);
        }
        /// <summary>
        /// Colour codes are passed through Methods.TrimColors and a "^8" prefix is added, so every
        /// private message starts from the same colour.
        /// </summary>
        public void Mtc(byte ucid, string msg)
        {
            // Empty text is logged instead of sent, as the log message states IS_MTC must not be
            // empty.
            if (msg != "")
                ins.Send(new IS_MTC { Msg = ("^8" + Methods.TrimColors(msg)), UCID = ucid });
            else
                LogError("Mtc: IS_MTC - first byte must not be zero (=empty string)");
        }
        /// <summary>
        /// Same as Mtc but sends the text unchanged, keeping its colour codes.
        /// </summary>
        public void MtcSp(byte ucid, string msg)
        {
            if (msg != "")
                ins.Send(new IS_MTC { Msg = msg, UCID = ucid });
            else
                LogError("Mtc: IS_MTC - first byte must not be zero (=empty string)");
        }
        /// <summary>
        /// Broadcasts with UCID 255, meaning every connection.
        /// </summary>
        public void Mtc2(string msg)
        {
            // Messages within one second of PAR.UPTIME are dropped, so a broadcast right after
            // Reinit stamps the time is suppressed.
            if (DateTime.Now.Subtract(PAR.UPTIME).TotalSeconds > 1)
            {
                if (msg != "")
                    ins.Send(new IS_MTC { Msg = msg, UCID = 255 });
                else
                    LogError("Mtc: IS_MTC2 - first byte must not be zero (=empty string)");
            }
        }
        /// <summary>
        /// Sends without the empty-text check and with a sound.
        /// </summary>
        public void Mtc3(byte ucid, string msg, MessageSound sound)
        {
            ins.Send(new IS_MTC { Msg = msg, UCID = ucid, Sound = sound });
        }
        public void Tiny(TinyType tiny)
        {
            ins.Send(new IS_TINY { ReqI = 255, SubT = tiny });
        }
        public void Small(SmallType small)
        {
            ins.Send(new IS_SMALL { ReqI = 255, SubT = small });
        }
        /// <summary>
        /// Force a vehicle(s) exclusion for a specific player (UCID)
        /// </summary>
        public void Plc(byte ucid, CarFlags cars)
        {
            // Sets which cars the given connection may use.
            ins.Send(new IS_PLC { UCID = ucid, Cars = cars });
        }
        /// <summary>
        /// Send Insim layout editing object
        /// </summary>
        /// <param name="axm">This insim layout editing packet is used for info messages and errors</param>
        public void Axm(IS_AXM axm)
        {
            // Sends the layout packet without recording it.
            ins.Send(axm);
        }
        /// <summary>
        /// Sends the packet, then passes it to AddDelObjects for this connection, so the two must
        /// stay in this order.
        /// </summary>
        public void Axm2(byte ucid, IS_AXM axm)
        {
            ins.Send(axm);
            AddDelObjects(ucid, axm);
        }
        #endregion
        //--------------------------
            #region MISC
        
        //--------------------------DISCONNECT & ERROR HANDLERS
        private void insim_Disconnected(object sender, DisconnectedEventArgs e)
        {
            // Every disconnect is logged and printed with its reason.
            LogError(DateTime.Now + " " + e.ToString() + "  " + e.Reason);
            Console.WriteLine(DateTime.Now + " " + e.ToString() + "  " + e.Reason);
            // Only Closed or Request restart; other reasons leave the client disconnected.
            if (e.Reason == DisconnectReason.Closed || e.Reason == DisconnectReason.Request)
            {
                // The new instance runs its constructor on this handler's thread, reconnecting and
                // reassigning the static ins before blocking in its own console loop.
                ClaViCo c = new ClaViCo();
            }
        }
        /// <summary>
        /// Errors are printed and logged twice, once as the exception text and once as the event
        /// object's text.
        /// </summary>
        private void ins_InSimError(object sender, InSimErrorEventArgs e)
        {            
            Console.WriteLine(DateTime.Now + " " + e.Exception.ToString());
            Console.WriteLine(e.ToString());
            LogError(DateTime.Now + " " + e.Exception.ToString());
            LogError(DateTime.Now + " " + e.ToString());
        }
        //--------------------------SCROLLER
        public byte GetScroller(byte ucid, byte startID, byte startT, byte startL, byte MaxRows, byte rowH, int scroller, int totalcount)
        {
            //we should always search for CNS, never for UCID (but thats what i did here for time reasons)

            byte c = startID;
            // c is the running ClickID and r the running top position; h holds the left position
            // even though its name suggests height.
            byte r = startT;
            byte h = startL;
            // Total height is MaxRows times rowH, cast to byte, so products over 255 wrap.
            byte rh = (byte)(MaxRows * rowH);//scroller height

            // r1 saves the top of the scroll area, where the bar is later positioned.
            byte r1 = 0;

            //draw first part of the scroller
            //-NOTE: this is the part that is clickable, the order of the next buttons may not be changed

            //0 top bumper
            Btn(ucid, c, CLICK | LIGHT, r, h, 3, 5, "^0^H¡¶");
            // The first three IDs are the top bumper, the area and the bottom bumper in that
            // order; click handling relies on these offsets.
            c++;

            //1 scroller area
            r += 5;
            // Example with startT 10, MaxRows 10, rowH 4: rh is 40, the top bumper sits at 10, the
            // area at 15 and is 30 high.
            r1 = r;//save the row for button 3 (scroller top part)
            Btn(ucid, c, LIGHT, r, h, 3, (byte)(rh - 10), "");
            c++;

            //2 bottom bumper
            r += (byte)(rh - 10);
            // The bottom bumper starts at 15 + 30 = 45, and r then ends at 50.
            Btn(ucid, c, CLICK | LIGHT, r, h, 3, 5, "^0^H¡¿");
            c++;
            // The bar is placed inside the area, one row below its top and one column to the right
            // of the bumpers.
            r += 5;


            //draw second part of the scroller       
            //-NOTE: this part is the bar of the scroller, the button can be dragged so the player
            //       can setup the row he likes to see in the scroller         
            byte h1 = 1; //height of the bar
            // The bar's start row and left column, each offset by 1 from the area.
            byte r2 = (byte)(r1 + 1);
            byte h2 = (byte)(h + 1);
            // Bar height is 1 plus 28 (rh - 12) times the visible fraction MaxRows/totalcount;
            // with totalcount 40 that gives 1 + 7 = 8.
            double d = (rh - 12);
            d *= MaxRows * 1d / (totalcount * 1d);
            h1 += (byte)d;

            // The free travel is rh - 13 - h1, 19 in the example, and is scaled by how far
            // scroller lies between 0 and totalcount - MaxRows.
            double d2 = (rh - 13 - h1);
            d2 *= scroller * 1d / ((totalcount - MaxRows) * 1d);
            // Example: scroller 15 of 30 gives 9.5, which Math.Round rounds to the even 10, so r2
            // becomes 16 + 10 = 26.
            d2 = Math.Round(d2);
            r2 += (byte)d2;


            // The bar is drawn as three identical dark buttons at the same spot, using IDs startID
            // + 3 to startID + 5.
            for (byte i = 0; i < 3; i++)
            {
                Btn(ucid, c, DARK, (byte)(r2), (byte)(h2), 1, h1, "");
                c++;
            }
            // Returns the six IDs used, so callers can put their next buttons right after the
            // scroller.
            return (6);
        }
        /// <summary>
        /// A scroller has 2 bumper, 1 at the top one at the bottom
        /// And 1 scroller bar.
        /// </summary>
        /// <param name="ucid"></param>
        /// <param name="UpDown">false = top, true = bottom</param>
        /// <param name="scroller">result, the new value of the scroller</param>
        /// <param name="bump">the increment/decrement</param>
        /// <param name="maxrows">max number(item) you want to see in the scroller</param>
        /// <param name="count">the total objects you have</param>
        /// <returns></returns>
        public int ScrollerClick(byte ucid, bool UpDown, int scroller, byte bump, byte maxrows, int count)
        {
            //take this in case of event change           
            int result = 0;
            // false steps up, reducing scroller by bump but never below 0; a step that would pass
            // 0 leaves the value unchanged and tells the player.
            if (UpDown == false)
            {
                if (scroller - bump >= 0)
                {
                    result = scroller - bump;
                }
                else
                {
                    result = scroller;
                    Mtc(ucid, "Not possible");
                }
            }
            else if (UpDown)
            {
                // Stepping down is allowed only while the last visible row stays within count:
                // maxrows 10, scroller 28, bump 3, count 40 gives 41 > 40, so it stays at 28.
                if (maxrows + scroller + bump <= count)
                {
                    result = scroller + bump;
                }
                else
                {
                    result = scroller;
                    Mtc(ucid, "Not possible");
                }
            }
            return result;
        }
        //--------------------------BUBBLE SCROLLER
        public byte GetScroller2(byte ucid, byte startID, byte startT, byte startL, byte barW, int scroller, int max)
        {
            //IN CONCEPTION!
            //dim question: can we have more than 255 value

            byte c = startID;
            // r is the top row and h the running left position.
            byte r = startT;
            byte h = startL;

            //0 left bumper
            Btn(ucid, c, CLICK | LIGHT, r, h, 3, 4, "^0‹");
            c++;
            // The left bumper is 3 wide, so the type-in area starts right after it.
            h += 3;

            //1 scroller area
            Btt(ucid, c, 100, "test", CLICK | DARK, r, h, barW, 4, "");
            // The area is a type-in button that accepts up to 100 characters.
            c++;
            h += barW;

            //2 bumper, 12=highest possible value
            byte l2 = (byte)(startL + 2);
            // The knob's offset is barW - 2 times the fraction scroller/max: barW 20, scroller 5,
            // max 10 gives 9, so its left is startL + 11.
            byte xx = (byte)((barW - 2) * ((scroller * 1d) / (max * 1d)));

            // The knob is drawn one row above the bar and 5 high, with no click flag.
            Btn(ucid, c, 0, (byte)(r - 1), (byte)(l2 + xx), 4, 5, "^H¡½");
            c++;

            //3 right bumper
            Btn(ucid, c, CLICK | LIGHT, r, h, 3, 4, "^0›");
            // The right bumper starts at startL + 3 + barW.
            c++;

            // Returns the four IDs used, startID to startID + 3.
            return (4);
        }

        //--------------------------TIME SPECIFIC
         /// <summary>
        /// Returns "^2Add" or "^1Del" depending on true or false
        /// </summary>
        /// <param name="value">"^2Add" or "^1Del"</param>
        /// <returns></returns>
        public string BoolToAddDel(bool value)
        {
            // Produces the coloured "^2Add" for true and "^1Del" for false.
            string result = String.Empty;
            if (value == false) result = ("^1Del");
            else if (value) result = ("^2Add");
            return result;
        }
        public DateTime StringToDatetime(string s)//GetDate + " " + GetTime
        {
            // Expects a date and a time separated by one space, with the date in day/month/year
            // order and the time as hour:minute:second; missing parts throw
            // IndexOutOfRangeException and non-numbers throw FormatException.
            string date = s.Split(' ')[0];
            string time = s.Split(' ')[1];

            int day = int.Parse(date.Split('/')[0]);
            int month = int.Parse(date.Split('/')[1]);
            int year = int.Parse(date.Split('/')[2]);

            int hour = int.Parse(time.Split(':')[0]);
            int minute = int.Parse(time.Split(':')[1]);
            int second = int.Parse(time.Split(':')[2]);

            DateTime t = new DateTime(year, month, day, hour, minute, second);

            return t;
        }
        /// <summary>
        /// Returns a white "[on]" for true and a black "[off]" otherwise.
        /// </summary>
        public string OnOff(bool onoff)
        {
            string result = "^0[off]";
            if (onoff)
            {
                result = "^7[on]";
            }
            return result;
        }
        //--------------------------DEBUG 
        public void LogError(string log)
        {
            // Each entry is printed in red with the current date and time, then the console colour
            // is reset.
            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine(Methods.GetDate() + " " + Methods.GetTime() + " " + log);
            Console.ResetColor();
            // The same text is also passed to Methods.WriteLog with the errors file name.
            Methods.WriteLog(log, File_Errors);
        }

        #endregion
        //--------------------------
        #region INITIALISATION & RESTART
        private void Reinit()
        {                
            // Stamping UPTIME makes Mtc2 on this instance drop broadcasts for the next second.
            PAR.UPTIME = DateTime.Now;
            // The restart itself happens in insim_Disconnected, which builds a new instance when
            // the reason is Closed or Request.
            ins.Disconnect();
        }       
        public void AdminChat(byte ucid)
        {
            // The sender's name and data string go to every admin connection, including the sender
            // if they are an admin.
            try {
                Data d = CNS[ucid];
                // The catch mainly covers a sender missing from CNS.
                foreach (Data _d in CNS.Values)
                {
                    if (_d.Admin)
                    {
                        MtcSp(_d.UCID, "^3Admin Chat:^7 " + d.Username);
                        MtcSp(_d.UCID, "^7" + d.Msg.DATA_STRING);
                    }
                }
            }
            catch {
                LogError(MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Create directories if not exist
        /// </summary>
        public void SetupDirectories()
        {
            try {
                // File.Create returns an open stream, so it is disposed at once to release the
                // file.
                if (!File.Exists(File_Errors)) { File.Create(File_Errors).Dispose(); }
                if (!Directory.Exists(Directory_Layouts)) { Directory.CreateDirectory(Directory_Layouts); }
                if (!Directory.Exists(Directory_Patterns)) { Directory.CreateDirectory(Directory_Patterns); }
            } catch { LogError(System.Reflection.MethodBase.GetCurrentMethod().Name); }
        }
        //--------------------------SETTINGS

        private void SaveSettings()
        {
            // Existing settings are overwritten with the current icp values.
            if (!File.Exists(File_Settings)) { 
            File.Create(File_Settings).Dispose(); }
            List<string> lines = new List<string>();

            // Comment lines start with "//" so the loader skips them; values start with "/" and
            // are still found by the loader's Contains match.
            lines.Add("// Admin password");
            lines.Add("/admin=" + icp.ADMIN);
            lines.Add("");
            lines.Add("// InSim port");
            lines.Add("/port=" + icp.PORT);
            lines.Add("");
            lines.Add("// Host specified ip address");
            lines.Add("/host=" + icp.HOST);
            lines.Add("");
            lines.Add("// InSim interval in ms, range 100-1000");
            lines.Add("/interval=" + icp.INTERVAL);
            lines.Add("");
            lines.Add("// The affix used for commands");
            lines.Add("/affix=" + icp.AFFIX);

            System.IO.File.WriteAllLines(File_Settings, lines.ToArray());           
        }
        private void LoadSettings()
        {
            // Walks the lines in pairs and reads only the pairs whose first line starts with "#".
            string[] lines = System.IO.File.ReadLines(File_Settings).ToArray();
            List<string[]> tosave = new List<string[]>();
            // The bound stops one short of the end, so i + 1 is always a valid index.
            for (int i = 0; i < lines.Length - 1; i+=2)
            {
                if (lines[i].StartsWith("#"))
                {
                    // The key is the text between '#' and ':' on the first line and the value is
                    // the text after '#' on the second; a second line without '#' throws
                    // IndexOutOfRangeException.
                    tosave.Add(new string[] {lines[i].Split('#')[1].Split(':')[0], lines[i + 1].Split('#')[1]});
                }
            }
        }
        #endregion
        //--------------------------
        #region COMMANDS  
        /// <summary>
        /// Get the text that user put in a message, check if there is an affix
        /// </summary>
        /// <param name="mso"></param>
        public void GetMsoData(IS_MSO mso)
        {
            // Works on d.pMSO, the packet stored for this connection, rather than on the mso
            // argument's text, so that field must already hold the message.
            try {
                Data d = CNS[mso.UCID];
                string Temp;
                switch (mso.UserType)
                {
                    // Normal chat drops the "Name: " prefix, with the name taken before the first
                    // ':'; "Bob: hi" gives "hi", and any later copy of the same prefix is removed
                    // too.
                    case UserType.MSO_USER: //Normal chat
                        //Get the text without the player's name
                        d.Msg.MESSAGE = d.pMSO.Msg.Replace(d.pMSO.Msg.Split(':')[0] + ": ", "");
                        break;

                    case UserType.MSO_PREFIX: // Prefix message
                        //Get the text without the prefix char
                        Temp = d.pMSO.Msg.Split(icp.AFFIX, 2)[1];

                        //a command followed by a data string
                        if (Temp.Contains(" "))
                        {
                            // The part after the first affix is split at its first space: "!load
                            // MyLayout" gives COMMAND "load" and DATA_STRING "MyLayout".
                            d.Msg.COMMAND = Temp.Split(' ')[0];
                            d.Msg.DATA_STRING = Temp.Substring(d.Msg.COMMAND.Length + 1);
                        }
                        else //it might be a command without data string
                        {
                            // Without a space the whole text is the command and the data string is
                            // cleared, so no stale data carries over from an earlier command.
                            d.Msg.COMMAND = Temp;
                            d.Msg.DATA_STRING = string.Empty;
                        }
                        // Only admins get their commands run; other prefix messages are only
                        // parsed.
                        if (d.Admin) { Commands(d.UCID); }
                        break;
                }
            }
            catch {
                LogError(MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Display in chat all commands available
        /// </summary>
        /// <param name="ucid">UCID</param>
        public void Commands(byte ucid)
        {           
            // The command is lower-cased, so matching ignores case.
            try {
                Data d = CNS[ucid];
                switch (d.Msg.COMMAND.ToLower())
                {                    
                    // Any unmatched command, including "help", prints the help list.
                    default:
                        string[] cmds = new string[] {
                            "help", "to show the list of commands",
                            "build", "to open the autocross editor",
                            "buildpoint", "to create a buildpoint where you are",
                            "dop", "to load the default objects parameters",
                            "spo", "to save a pattern example: !spo 30 MyPattern1 Folder1",
                            "l", "to open the layouts selector",
                            "load", "to load a layout",
                            "remove", "to remove a layout",
                            "ac", "to post a message in the admin chat",
                            "reinit", "to reinitialise the insim instance"
                        };
                        string line = string.Empty;
                        // The array holds name and description pairs: even indexes start a line
                        // and odd ones finish and send it, so the length must stay even.
                        for (int i = 0; i < cmds.Length; i++)
                        {
                            if (i % 2 == 0)
                            {
                                line = "^7" + icp.AFFIX + cmds[i] + "  ";
                            }
                            else {
                                line += "^8" + cmds[i];
                                MtcSp(d.UCID, line);
                                line = string.Empty;
                            }
                        }
                        break;

                    // Each command also has a short alias; "layouts" and "l" both open the layout
                    // selector.
                    case "build":case"b":                    
                        OpenEditor(d.UCID);
                        break;
                    case "buildpoint": case "bp":
                        // The player's position and heading are scaled down by the same fixed
                        // divisors OpenEditor uses before building the point.
                        BuildPoint(d.UCID, (short)(d.X / 4096), (short)(d.Y / 4096), (sbyte)(d.Z / 16384), (byte)(d.H / 256 + 192));
                        break;
                    case "dop":
                        DefaultObjectsParameters(d.UCID);
                        break;
                    case "spo":
                        SavePatternObjects(d.UCID);
                        break;
                    case "layouts":case "l":
                        Layouts(d.UCID, 0);
                        break;
                    case "remove":
                        RemoveLayout(d.UCID, d.Msg.DATA_STRING);
                        break;
                    case "load":
                        LoadLayout(d.UCID, d.Msg.DATA_STRING);
                        break;
                    case "ac":
                        AdminChat(d.UCID);
                        break;
                    case "reinit":
                        Reinit();
                        break;
                }                
            }
            catch {
                LogError(MethodBase.GetCurrentMethod().Name);
            }
        }
        
        /// <summary>
        /// Open AutoX editor
        /// </summary>
        /// <param name="ucid">UCID</param>
        public void OpenEditor(byte ucid)
        {
            // The same call toggles the editor: it opens when closed and closes when open.
            Data d = CNS[ucid];
            if (d.Editor == false) 
            {
                // Editor state is reset to fixed starting values each time it opens, so an earlier
                // session's choices are not kept.
                d.Editor = true;
                d.EditorMenu = EDITORMENUS.OBJECTS;
                d.objI = 0x79;
                d.AddPattern = 0x0a;
                d.DelPattern = 0x0a;
                
                d.objXindexer = 0;
                d.objYindexer = 5;
                d.objZindexer = 0;
                d.objHindexer = 0;
                d.ObjectAlligner = 2;
                // Width and length are read after objI is set, so they describe the starting
                // object.
                d.ObjectW = GetObjectWidth(d.objI);
                d.ObjectL = GetObjectLength(d.objI);
                // The starting multiplier is the fourth entry of GetMultiplier.
                d.AutocrossMultiplier = GetMultiplier()[3];

                // The build point is placed from the player's current position before the menus
                // and HUD are drawn.
                BuildPoint(d.UCID, (short)(d.X / 4096), (short)(d.Y / 4096), (sbyte)(d.Z / 16384), (byte)(d.H / 256 + 192));
                UpdateEditorMenus(d.UCID);
                UpdateTotalObjectsButton(d.UCID);
                AutocrossHud(d.UCID);
            }
            else if (d.Editor) { CloseEditor(d.UCID); }                
        }
        /// <summary>
        /// Close AutoX editor
        /// </summary>
        public void CloseEditor(byte ucid)
        {
            Data d = CNS[ucid];
            // Clears every button of the connection, not just the editor's, and resets SubMenu and
            // BtnBox.
            Bfn2(d.UCID);
            d.Editor = false;
        }

        /// <summary>
        /// Update top menus according to editor properties
        /// </summary>
        /// <param name="ucid"></param>
        public void UpdateEditorMenus(byte ucid)
        {
            Data d = CNS[ucid];
            byte num = 1;
            byte t = 0;
            byte l = 60;
            byte w = 20;
            byte h = 5;
            byte bb;
            // One menu button is drawn per EDITORMENUS value in enum order, with ClickIDs from 1
            // upward.
            foreach (EDITORMENUS en in Enum.GetValues(typeof(EDITORMENUS)))
            {
                bb = 0;
                // The selected menu gets colour code 7 and the others 0, so only the current one
                // stands out.
                if (en == d.EditorMenu)
                {
                    bb = 7;
                }
                Btn(d.UCID, num, CLICK | LIGHT, t, l, w, h, "^" + bb + en.ToString().ToLower());
                num++;
                // Each button is 20 wide starting at left 60, so IDs 1, 2 and 3 sit at 60, 80 and
                // 100.
                l += w;
            }
            // Submenus are redrawn each time so they always match the menu just marked.
            UpdateEditorSubmenus(d.UCID);
        }

        #endregion
    }
}
