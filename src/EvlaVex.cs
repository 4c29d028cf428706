/*
 * Runs a Live for Speed InSim client that gives each player a button-based editor for placing
 * autocross layout objects near their car. The constructor reads host, port and admin values from
 * settings.txt, binds the packet handlers and asks the host for every current connection and
 * player. Those replies fill the Connections list, which every handler searches through GetUcid
 * and GetPlid. Clicks and typed text reach AutocrossClicks and AutocrossBttClicks only while a
 * player's InMenu is 10, which Autocross sets on opening the editor and CloseEditor clears. Those
 * methods change per-connection editing state and call AutocrossEditorUpdate to redraw the side
 * lists. LogObject and AutocrossPatterns send IS_AXM packets and keep parallel lists of what they
 * placed, so objects can be moved, undone or deleted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using InSimDotNet;
using InSimDotNet.Packets;

namespace EvlaVex
{
    /// <summary>
    /// Holds all plugin state in one instance: the InSim link, the Connections list, the shared
    /// sign factors and the editor logic. Main builds one instance and the reinit chat command
    /// builds another, and each constructor connects at once.
    /// </summary>
    public class Program
    {
        #region Constant Strings
        // Name, Version and Build
        private const byte DBLENGTH = 15;
        private const string NAME       = "EvlaVex";
        private const string SUBNAME    = "AutocrossPlugin";
        private const string VERSION    = "V1";
        private const string BUILD      = "1.0.2.1";
        private const string STATUS     = "Alpha";
        private const string LIBRARY    = "InSim.NET by Sample Coder";
        private const string AUTHOR     = "Alex Example";
        private const string PROTOCOL   = "Sam Example";
        // Button styles
        private const ButtonStyles DARK         = ButtonStyles.ISB_DARK;
        /// <summary>
        /// Short aliases for the InSim.NET button styles, combined with | as in CLICK | LIGHT for a
        /// clickable light button. C1 is added only on the Close button.
        /// </summary>
        private const ButtonStyles LIGHT        = ButtonStyles.ISB_LIGHT;
        private const ButtonStyles CLICK        = ButtonStyles.ISB_CLICK;
        private const ButtonStyles C1           = ButtonStyles.ISB_C1;
        private const ButtonStyles C2           = ButtonStyles.ISB_C2;
        private const ButtonStyles C4           = ButtonStyles.ISB_C4;
        private const ButtonStyles LEFT         = ButtonStyles.ISB_LEFT;
        private const ButtonStyles RIGHT        = ButtonStyles.ISB_RIGHT;
        #endregion
        #region Variables
        // Autocross Variables
        private const int AutocrossObjectsMax = 50;
        /// <summary>
        /// AutocrossObjectsMax above caps single objects added with the Add button (id 150),
        /// checked against AutocrossObjectsAdded. This value caps pattern objects and is checked in
        /// AutocrossClicks case 41 against PatternObjectsAdded plus the size of the pattern about
        /// to be sent. For example, 90 objects already placed plus a 12-object line gives 102 and
        /// is refused.
        /// </summary>
        private const int PatternObjectsMax = 100;
        /// <summary>
        /// Copied from the Total field of each IS_NCN and IS_CNL, so it follows the host's count
        /// rather than the length of Connections, which never holds the host itself.
        /// </summary>
        private byte TotalConnections;

        // Object/Pattern Dictionaries
        static readonly Dictionary<byte, string[]> ObjMap = new Dictionary<byte, string[]>
        {
            {0, new[] { "Unknown", "Unknown Object"} },
            //Chalk
            {4, new[] { "Chalk", "Chalk Line"} },
            {5, new[] { "Chalk", "Chalk Line2"} },
            {6, new[] { "Chalk", "Chalk Ahead"} },
            {7, new[] { "Chalk", "Chalk Ahead2"} },
            {8, new[] { "Chalk", "Chalk Left"} },
            {9, new[] { "Chalk", "Chalk Left2"} },
            {10, new[] { "Chalk", "Chalk Left3"} },
            {11, new[] { "Chalk", "Chalk Right"} },
            {12, new[] { "Chalk", "Chalk Right2"} },
            {13, new[] { "Chalk", "Chalk Right3"} },
            //Cones
            {20, new[] { "Cone", "Cone Red"} },
            {21, new[] { "Cone", "Cone Red2"} },
            {22, new[] { "Cone", "Cone Red3"} },
            {23, new[] { "Cone", "Cone Blue"} },
            {24, new[] { "Cone", "Cone Blue2"} },
            {25, new[] { "Cone", "Cone Green"} },
            {26, new[] { "Cone", "Cone Green2"} },
            {27, new[] { "Cone", "Cone Orange"} },
            {28, new[] { "Cone", "Cone White"} },
            {29, new[] { "Cone", "Cone Yellow"} },
            {30, new[] { "Cone", "Cone Yellow2"} },
            {40, new[] { "Cone", "Cone Red Ptr"} },
            {41, new[] { "Cone", "Cone Blue Ptr"} },
            {42, new[] { "Cone", "Cone Green Ptr"} },
            {43, new[] { "Cone", "Cone Yellow Ptr"} },               
            //Tyres
            {48, new[] { "Tyre", "Tyre Single"} },
            {49, new[] { "Tyres", "Tyre Stack2"} },
            {50, new[] { "Tyres", "Tyre Stack3"} },
            {51, new[] { "Tyres", "Tyre Stack4"} },
            {52, new[] { "Tyre", "Tyre Singe Big"} },
            {53, new[] { "Tyres", "Tyre Stack2 Big"} },
            {54, new[] { "Tyres", "Tyre Stack3 Big"} },
            {55, new[] { "Tyres", "Tyre Stack4 Big"} },         
            // Markers
            {64, new[] { "Marker", "Marker Curve L"} }, // left arrow  (for left hand corner)- corner sequence 2 of 3
            {65, new[] { "Marker", "Marker Curve R"} }, // right arrow (for right hand corner) - corner sequence 2 of 3
            {66, new[] { "Marker", "Marker L"} }, // left arrow  (for left hand corner) - corner sequence 1 of 3
            {67, new[] { "Marker", "Marker R"} }, // right arrow (for right hand corner) - corner sequence 1 of 3
            {68, new[] { "Marker", "Marker Hard L"} }, // left arrow  (for left hand corner)- corner sequence 3 of 3
            {69, new[] { "Marker", "Marker Hard R"} }, // right arrow (for right hand corner) - corner sequence 3 of 3
            {70, new[] { "Marker", "Marker L R"} }, // left arrow (pointing left down and right)
            {71, new[] { "Marker", "Marker R L"} }, // right arrow (pointing right down and left)
            {72, new[] { "Marker", "Marker S L"} }, // left arrow  (for left hand S shape)
            {73, new[] { "Marker", "Marker S R"} }, // right arrow (for right hand S shape)
            {74, new[] { "Marker", "Marker S2 L"} }, // left arrow  (for left hand S shape) hard version
            {75, new[] { "Marker", "Marker S2 R"} }, // right arrow (for right hand S shape) hard version
            {76, new[] { "Marker", "Marker U L"} }, // left arrow  (for left hand U shape)
            {77, new[] { "Marker", "Marker U R"} }, // right arrow (for right hand U forms)
            // Special marker's
            {84, new[] { "Marker", "Marker 25"} },
            {85, new[] { "Marker", "Marker 50"} },
            {86, new[] { "Marker", "Marker 75"} },
            {87, new[] { "Marker", "Marker 100"} },
            {88, new[] { "Marker", "Marker 125"} },
            {89, new[] { "Marker", "Marker 150"} },
            {90, new[] { "Marker", "Marker 200"} },
            {91, new[] { "Marker", "Marker 250"} },
            // Railing
            {96, new[] { "Railing", "Armco1"} },
            {97, new[] { "Railing", "Armco3"} },
            {98, new[] { "Railing", "Armco5"} },
            // Barriers
            {104, new[] { "Barrier", "Barrier Long"} },
            {105, new[] { "Barrier", "Barrier Red"} },
            {106, new[] { "Barrier", "Barrier White"} },
            // Banners
            {112, new[] { "Banner", "Banner1"} },
            {113, new[] { "Banner", "Banner2"} },
            // Ramps
            {120, new[] { "Ramp", "Ramp1"} },
            {121, new[] { "Ramp", "Ramp2"} },
            // Speed Bump
            {128, new[] { "Speed Bump", "Speed Hump 10m"} },
            {129, new[] { "Speed Bump", "Speed Hump 6m"} },
            // Posts
            {136, new[] { "Post", "Post Green"} },
            {137, new[] { "Post", "Post Orange"} },
            {138, new[] { "Post", "Post Red"} },
            {139, new[] { "Post", "Post White"} },
            // Bale
            {144, new[] { "Bale", "Bale"} },
            // Railing
            {148, new[] { "Railing", "Railing"} },
            // Signs
            {160, new[] { "Sign", "Sign Keep Left"} },
            {161, new[] { "Sign", "Sign Keep Right"} },
            {168, new[] { "Sign", "Sign Speed 80"} },
            {169, new[] { "Sign", "Sign Speed 50"} },
            //Marshall
            {255, new[] { "Marshall", "Marshall Object"} }
        
        };
        /// <summary>
        /// Maps an object index to three bytes, read by GetObjWidth, GetObjLength and GetObjHeight
        /// in that order. Width and length become ObjectW and ObjectL, which LogObject uses as step
        /// distances in the units the editor captions give as 16 per metre. A red cone (20)
        /// therefore steps 6 units sideways or 7 lengthwise. Entries holding zeros, such as most
        /// chalk arrows, give a step of zero, and indexes with no entry here, such as 255, also
        /// return zero. Index 14 has an entry here but no name in ObjMap.
        /// </summary>
        static readonly Dictionary<byte, byte[]> ObjWL = new Dictionary<byte, byte[]>
        {
            {0, new byte[]{0, 0, 0}}, // Empty index
            //Chalk
            {4, new byte[]{15, 133, 0}}, // ChalkLine
            {5, new byte[]{5, 79, 0}}, // ChalkLine2
            {6, new byte[]{34, 10, 0}}, // ChalkAhead
            {7, new byte[]{0, 0, 0}}, // ChalkAhead2
            {8, new byte[]{0, 0, 0}}, // ChalkLeft
            {9, new byte[]{0, 0, 0}}, // ChalkLeft2
            {10, new byte[]{0, 0, 0}}, // ChalkLeft3
            {11, new byte[]{0, 0, 0}}, // ChalkRight
            {12, new byte[]{0, 0, 0}}, // ChalkRight2
            {13, new byte[]{0, 0, 0}}, // ChalkRight3
            {14, new byte[]{0, 0, 0}},
            //Cones
            { 20, new byte[]{6,  7, 10}},  // Cone Red
            { 21, new byte[]{6,  6, 10}},  // Cone Red2
            { 22, new byte[]{7,  7, 10}},  // Cone Red3
            { 23, new byte[]{6,  6, 10}},  // Cone Blue
            { 24, new byte[]{6,  6, 10}},  // Cone Blue2
            { 25, new byte[]{6,  6, 10}},  // Cone Green
            { 26, new byte[]{6,  6, 10}},  // Cone Green2
            { 27, new byte[]{6,  6, 10}},  // Cone Orange
            { 28, new byte[]{6,  6, 10}},  // Cone White
            { 29, new byte[]{6,  6, 10}},  // Cone Yellow
            { 30, new byte[]{6,  6, 10}},  // Cone Yellow2
            { 40, new byte[]{7, 11, 10}},  // Cone Red Ptr
            { 41, new byte[]{7, 11, 10}},  // Cone Blue Ptr
            { 42, new byte[]{7, 11, 10}},  // Cone Green Ptr
            { 43, new byte[]{7, 11, 10}},  // Cone Yellow Ptr
            // Tyres
            { 48, new byte[]{10, 10,  4}},  // Tyre Single
            { 49, new byte[]{10, 10,  4}},  // Tyres Stack2
            { 50, new byte[]{10, 10,  4}},  // Tyres Stack3
            { 51, new byte[]{10, 10,  4}},  // Tyres Stack4
            { 52, new byte[]{13, 13,  4}},  // Tyre Single Big
            { 53, new byte[]{13, 13,  4}},  // Tyres Stack2 Big
            { 54, new byte[]{13, 13,  4}},  // Tyres Stack3 Big
            { 55, new byte[]{13, 13,  4}},  // Tyres Stack4 Big
            // Markers
            { 64, new byte[]{ 5, 23,  4}}, // left arrow (for left hand corner), corner sequence 2 of 3
            { 65, new byte[]{ 5, 23,  4}}, // right arrow (for right hand corner), corner sequence 2 of 3
            { 66, new byte[]{ 5, 23,  4}}, // left arrow (for left hand corner), corner sequence 1 of 3
            { 67, new byte[]{ 5, 23,  4}}, // right arrow (for right hand corner), corner sequence 1 of 3
            { 68, new byte[]{ 5, 23,  4}}, // left arrow (for left hand corner), corner sequence 3 of 3
            { 69, new byte[]{ 5, 23,  4}}, // right arrow (for right hand corner), corner sequence 3 of 3
            { 70, new byte[]{ 5, 23,  4}}, // left arrow (pointing left down and right)
            { 71, new byte[]{ 5, 23,  4}}, // right arrow (pointing right down and left)
            { 72, new byte[]{ 5, 23,  4}}, // left arrow (for left hand S shape)
            { 73, new byte[]{ 5, 23,  4}}, // right arrow (for right hand S shape)
            { 74, new byte[]{ 5, 23,  4}}, // left arrow (for left hand S shape) hard version
            { 75, new byte[]{ 5, 23,  4}}, // right arrow (for right hand S shape) hard version
            { 76, new byte[]{ 5, 23,  4}}, // left arrow (for left hand U shape)
            { 77, new byte[]{ 5, 23,  4}}, // right arrow (for right hand U shape)
            // Special markers
            { 84, new byte[]{ 5, 23, 23}}, // Marker 25
            { 85, new byte[]{ 5, 23, 23}}, // Marker 50
            { 86, new byte[]{ 5, 23, 23}}, // Marker 75
            { 87, new byte[]{ 5, 23, 23}}, // Marker 100
            { 88, new byte[]{ 5, 23, 23}}, // Marker 125
            { 89, new byte[]{ 5, 23, 23}}, // Marker 150
            { 90, new byte[]{ 5, 23, 23}}, // Marker 200
            { 91, new byte[]{ 5, 23, 23}}, // Marker 250
            // Rails
            { 96, new byte[]{ 4, 85,  3}}, // Armco1
            { 97, new byte[]{ 4, 150, 3}}, // Armco3
            { 98, new byte[]{ 4, 225, 3}}, // Armco5
            // Barriers
            {104, new byte[]{ 7, 105,  20}}, // Barrier Long
            {105, new byte[]{ 7, 23,  20}}, // Barrier Red
            {106, new byte[]{ 7, 23,  20}}, // Barrier white
            // Banners
            {112, new byte[]{13, 95, 20}}, // Banner 1
            {113, new byte[]{13, 95,  20}}, // Banner 2
            // Ramps
            {120, new byte[]{  8, 155, 20}}, // Ramp 1
            {121, new byte[]{ 44, 155,  3}}, // Ramp 2
            // Speed bumps
            {128, new byte[]{  4, 85, 3}}, // Speed Hump 10m
            {129, new byte[]{  4, 92, 3}}, // Speed Hump 6m
            // Posts
            {136, new byte[]{ 4, 225, 3}}, // Post Green
            {137, new byte[]{ 7, 105, 20}}, // Post Orange
            {138, new byte[]{ 7, 23, 20}}, // Post Red
            {139, new byte[]{ 7, 23, 20}}, // Post White
            // Bales
            {144, new byte[]{ 13, 95, 20}}, // Bale
            {148, new byte[]{ 10, 38, 25}}, // Railing
            // Signs
            {160, new byte[]{ 7, 105, 20}}, // Sign Left
            {161, new byte[]{ 7, 23,  20}}, // Sign Right
            {168, new byte[]{ 7, 23,  20}}, // Sign Speed 80
            {169, new byte[]{ 13, 95,  20}}// Sign Speed 50
        };
        // InSim Variable / Initialisation
        string NewAdmin = "";
        /// <summary>
        /// These are filled by the settings.txt loop in the constructor before InSim.Initialize
        /// reads them. NewPrefix is not read from the file and stays a space.
        /// </summary>
        ushort NewPort = 0;
        string NewHost = "";
        char NewPrefix = ' ';
        /// <summary>
        /// The single InSim link used for every send. The constructor binds all handlers on it
        /// before Initialize connects it.
        /// </summary>
        InSim insim = new InSim();

        /// <summary>
        /// Holds one clsConnection per connection UCID, carrying connection data, player data and
        /// editor state together. Handlers find entries by list index through GetUcid (by UniqueID)
        /// and GetPlid (by PlayerID). Indexes shift whenever RemoveFromConnectionsList drops an
        /// entry, so an index is only used right after it is looked up.
        /// </summary>
        List<clsConnection> Connections = new List<clsConnection>();
        #endregion
        /// <summary>
        /// Handles IS_NCN, which the host sends for each joining connection. At startup it also
        /// arrives for every existing connection, in reply to the TINY_NCN request in the
        /// constructor. Each UCID gets one entry, and the connection is then told how to open the
        /// editor.
        /// </summary>
        private void NewConnection(InSim insim, IS_NCN ncn)
        {
            if (ncn.UCID == 0) return; // no need to create other conn. state for server itself
            bool exists = false;
            // Scans the whole list rather than stopping at the first hit; any match sets exists,
            // so a UCID already recorded is never added twice.
            foreach (var Conn in Connections)
            {
                if (Conn.UniqueID == ncn.UCID)
                {
                    exists = true;
                }
            }
            if (!exists) //this is done to prevent creating 2 conn states one for CNN PKT and one for NCN PKT
            {
                try
                {
                    clsConnection NewConn = new clsConnection();
                    // UniqueID is the key every later lookup uses through GetUcid, so it is set
                    // first.
                    NewConn.UniqueID = ncn.UCID;
                    NewConn.Username = ncn.UName;
                    NewConn.Playername = ncn.PName;

                    // Admin is only ever switched on here. IsAdmin gates the reinit and !axclear
                    // chat commands in MessageOut.
                    if (ncn.Admin == true)
                    {
                        NewConn.IsAdmin = true;
                    }
                    // Total is the host's own connection count carried in the packet, not a count
                    // kept by this program.
                    TotalConnections = ncn.Total;
                    // IsRemote is taken straight from the packet's Remote flag.
                    NewConn.IsRemote = ncn.Remote;
                    Connections.Add(NewConn);
                }
                catch
                {
                    // If filling the full entry throws, a reduced entry with only the names is
                    // still added and a marker line goes to the console.
                    clsConnection NewConn = new clsConnection();
                    NewConn.Playername = ncn.PName;
                    NewConn.Username = ncn.UName;
                    Connections.Add(NewConn);
                    Console.WriteLine("Checksum0: NOT OK");
                }
            }

            // The entry is looked up again by index whether it was just added or already present,
            // so the hint below reaches the connection's UCID.
            clsConnection RealConnection = Connections[GetUcid(ncn.UCID)];
            try
            {
                // The hint is sent as IS_MTC to this connection only. HideShowButtons treats any
                // IS_BFN from a connection as a request to toggle the editor.
                IS_MTC msg = new IS_MTC();
                msg.Msg = "› Do ^3shift + i ^8to open/close the editor";
                msg.UCID = RealConnection.UniqueID;
                insim.Send(msg);
            }
            catch
            {
                Console.WriteLine("IS_NCN");
            }
        }
        /// <summary>
        /// Handles IS_PLL, sent when a player leaves the track while the connection stays. Clearing
        /// PlayerID to 0 stops GetPlid and MCI_Update from matching this entry to the PLID that
        /// left. The connection stays in Connections until IS_CNL.
        /// </summary>
        private void PlayerLeaves(InSim insim, IS_PLL pll)
        {
            // The entry is found by the PLID that NewPlayer stored, so this lookup has to happen
            // before PlayerID is cleared below.
            clsConnection Player = Connections[GetPlid(pll.PLID)];

            try
            {
                Player.PlayerID = 0;
            }
            catch
            {
                Console.WriteLine("IS_PLL");
            }
        }

        /// <summary>
        /// Handles IS_NPL for a player joining the track, and at startup for each player already on
        /// track after the TINY_NPL request. The entry is found by UCID because the PLID is only
        /// learned here. Storing it in PlayerID is what later lets MultiCarInfo and MCI_Update map
        /// car data back to this connection.
        /// </summary>
        private void NewPlayer(InSim insim, IS_NPL npl)
        {
            clsConnection Player = Connections[GetUcid(npl.UCID)];

            try
            {
                Player.PlayerID = npl.PLID;

                #region PlayerFlags (Sorted)
                // The player flags are turned into text values. PIF_SWAPSIDE maps to Left and its
                // absence to Right, and each assist flag maps to Yes or No.
                if (npl.Flags.HasFlag(PlayerFlags.PIF_SWAPSIDE))
                {
                    Player.DriverSide = "Left";
                }
                else
                {
                    Player.DriverSide = "Right";
                }
                if (npl.Flags.HasFlag(PlayerFlags.PIF_AUTOGEARS))
                {
                    Player.AutoGears = "Yes";
                }
                else
                {
                    Player.AutoGears = "No";
                }
                if (npl.Flags.HasFlag(PlayerFlags.PIF_AUTOCLUTCH))
                {
                    Player.AutoClutch = "Yes";
                }
                else
                {
                    Player.AutoClutch = "No";
                }
                if (npl.Flags.HasFlag(PlayerFlags.PIF_HELP_B))
                {
                    Player.BrakeHelp = "Yes";
                }
                else
                {
                    Player.BrakeHelp = "No";
                }
                #endregion

                // NPL carries the player name too, so the name set here replaces the one stored
                // from IS_NCN for this connection.
                Player.Playername = npl.PName;
                Player.NumberPlate = npl.Plate;
                Player.CarName = npl.CName;
                Player.SkinName = npl.SName;

                // Only the left tyre of each axle is read. The enum name has its TYRE_ prefix cut,
                // so a value that prints as TYRE_R2 is stored as R2.
                Player.RearTyres = npl.Tyres.RearLeft.ToString();
                Player.RearTyres = Player.RearTyres.Replace("TYRE_", "");

                Player.FrontTyres = npl.Tyres.FrontLeft.ToString();
                Player.FrontTyres = Player.FrontTyres.Replace("TYRE_", "");

                // H_Mass and H_TRes are stored exactly as the packet gives them.
                Player.AddedMass = npl.H_Mass;
                Player.IntakeRestriction = npl.H_TRes;
                Player.DriverModel = (byte)(npl.Model -24);

                #region Player Type Selection (Sorted)
                // Pass is a set of passenger bits. Converting it to a byte and comparing with zero
                // makes Passengers true when any passenger bit is set.
                byte passnum = Convert.ToByte(npl.Pass);
                if (passnum > 0)
                {
                    Player.Passengers = true;
                }
                else if (passnum == 0)
                {
                    Player.Passengers = false;
                }
                #endregion
            }
            catch
            {
                Console.WriteLine("IS_NPL");
            }
        }

        /// <summary>
        /// Handles IS_CNL. The reason is written onto the entry just before
        /// RemoveFromConnectionsList drops it, so only code still holding that entry reference can
        /// read it.
        /// </summary>
        private void ConnectionLeft(InSim insim, IS_CNL cnl)
        {
            // The lookup happens before removal. The entry object stays usable after it leaves the
            // list.
            clsConnection Player = Connections[GetUcid(cnl.UCID)];

            try
            {
                TotalConnections = cnl.Total;
                Player.DiscoReason = cnl.Reason.ToString();
                RemoveFromConnectionsList(cnl.UCID);
            }
            catch
            {
                Console.WriteLine("IS_CNL");
            }
        }

        /// <summary>
        /// Receives the IS_AXM packets the host sends because of the ISF_AXM_LOAD and ISF_AXM_EDIT
        /// flags set in the constructor, and looks up the sender's entry by UCID.
        /// </summary>
        private void AutoXMultiple(InSim insim, IS_AXM axm)
        {
            clsConnection Player = Connections[GetUcid(axm.UCID)];
            try
            {

            }
            catch
            {
                Console.WriteLine("IS_BFN");
            }
        }
        #region Sent/Received Packets List
        /// <summary>
        /// Handles IS_BFN sent by a client. Any such packet goes to Autocross, which opens the
        /// editor when InMenu is 0 and closes it when InMenu is 10. The same key press therefore
        /// both shows and hides the editor.
        /// </summary>
        private void HideShowButtons(InSim insim, IS_BFN bfn)
        {
            clsConnection Player = Connections[GetUcid(bfn.UCID)];

            try
            {
                Autocross(Player.UniqueID);
            }
            catch
            {
                Console.WriteLine("IS_BFN");
            }
        }
        //RECEIVED PACKET: "BUTTON CLICKED"
        private void ButtonClicked(InSim insim, IS_BTC btc)
        {
            // The clicked id and the mouse button are kept on the entry. The id is passed on as an
            // argument, and the button decides which of the two click handlers runs.
            clsConnection Player = Connections[GetUcid(btc.UCID)];

            try
            {
                // ClickID is stored on the entry because AutocrossBttClicks reads the stored
                // value, not an argument, when typed text arrives.
                Player.ClickID = btc.ClickID;
                if (btc.CFlags.HasFlag(ClickFlags.ISB_LMB))
                {
                    Player.LeftRightClick = 1;
                }
                else if (btc.CFlags.HasFlag(ClickFlags.ISB_RMB))
                {
                    Player.LeftRightClick = 2;
                }
                // UniqueID is rewritten with the UCID it was just found by, so its value does not
                // change.
                Player.UniqueID = btc.UCID;
                #region Button_Clicked

                // Clicks only reach the editor while InMenu is 10, which Autocross sets after
                // drawing all editor buttons. Other clicks are only recorded on the entry.
                if (Player.InMenu == 10) // MENU TEST
                {
                    if (Player.LeftRightClick == 1)
                    {
                        // A left click on id 239 closes the editor; every other id is dispatched
                        // inside AutocrossClicks.
                        AutocrossClicks(Player.UniqueID, Player.ClickID);
                    }
                    else if (Player.LeftRightClick == 2)
                    {
                        AutocrossClicks2(Player.UniqueID, Player.ClickID);
                    }

                }
                #endregion
            }
            catch
            {
                Console.WriteLine("IS_BTC");
            }
        }
        //RECEIVED PACKET: "BUTTON TYPED"
        private void BttButton(InSim insim, IS_BTT btt)
        {
            // Handles IS_BTT, the text a player typed into a button created with TypeIn. Parse
            // errors in AutocrossBttClicks, such as letters or a number too large for the field,
            // land in this catch, which prints IS_BTT and leaves the setting unchanged.
            clsConnection Player = Connections[GetUcid(btt.UCID)];

            try
            {
                // Both values are parked on the entry because AutocrossBttClicks reads ClickID and
                // BttText from there.
                Player.ClickID = btt.ClickID;
                Player.BttText = btt.Text;
                Player.UniqueID = btt.UCID;
                #region Button_Typed
                // Typed text only counts while the editor is open. The same InMenu test as clicks
                // applies.
                if (Player.InMenu == 10) // MENU TEST
                {
                    AutocrossBttClicks(Player.UniqueID, Player.ClickID);

                }
                #endregion
            }
            catch
            {
                Console.WriteLine("IS_BTT");
            }
        }
        //RECEIVED PACKET: "MULTI CAR INFO"
        private void MultiCarInfo(InSim insim, IS_MCI mci)
        {
            // Handles IS_MCI, which arrives every Interval (100 ms) because the constructor sets
            // ISF_MCI. One packet carries NumC cars, and each car is matched to its connection by
            // PLID.
            int PlayerArrayNum = 0;
            // The loop runs to NumC, the number of cars filled in this packet.
            for (int i = 0; i < mci.NumC; i++) //run through all items in mci list
            {
                try
                {
                    // Each car is handled in its own try, so a PLID with no entry only skips that
                    // car and the rest of the packet is still stored.
                    PlayerArrayNum = GetPlid(mci.Info[i].PLID);
                    Connections[PlayerArrayNum].X = mci.Info[i].X;
                    Connections[PlayerArrayNum].Y = mci.Info[i].Y;
                    Connections[PlayerArrayNum].Z = mci.Info[i].Z;
                    Connections[PlayerArrayNum].Heading = mci.Info[i].Heading;
                    Connections[PlayerArrayNum].Direction = mci.Info[i].Direction;
                    Connections[PlayerArrayNum].Speed = mci.Info[i].Speed;

                    // These convert the car position into the units ObjectInfo uses. MCI positions
                    // use 65536 per metre, so dividing by 4096 gives the 16 per metre the editor
                    // captions name. Dividing Z by 16384 gives 4 per metre, and dividing the
                    // 0–65535 heading by 256 fits a byte. For example, X = 819200 becomes 200, and
                    // heading 16384 becomes 64, which AutocrossXYZH shows as 90 degrees.
                    Connections[PlayerArrayNum].axmX = (short)(mci.Info[i].X / 4096);
                    Connections[PlayerArrayNum].axmY = (short)(mci.Info[i].Y / 4096);
                    Connections[PlayerArrayNum].axmZ = (short)(mci.Info[i].Z / 16384);
                    Connections[PlayerArrayNum].axmH = (byte)(mci.Info[i].Heading / 256);

                }
                catch
                {
                    Console.WriteLine("IS_MCI");
                }
            }
            // This second pass redraws editor readouts only after every car in the packet has its
            // new position stored.
            for (int i = 0; i < mci.NumC; i++) //run though all items in mci list
            {
                MCI_Update(mci.Info[i].PLID);
            }
        }
        #region MCIUpdate
        /// <summary>
        /// Refreshes the coordinate readouts for the connection whose PlayerID equals PLID, but
        /// only while its editor is open. It scans Connections itself with the same first-match
        /// rule as GetPlid.
        /// </summary>
        public void MCI_Update(int PLID)
        {
            try
            {
                int PlayerArrayNum = -1;
                for (int i = 0; i < Connections.Count; i++) //run through all clients in our array
                {
                    if (Connections[i].PlayerID == PLID) //find if our array item holds the client
                    {
                        PlayerArrayNum = i;
                        break;
                    }
                }
                if (PlayerArrayNum == -1) return; //not found, shouldn't happen in normal operation

                clsConnection Player = Connections[PlayerArrayNum];

                #region ClientInMenu
                if (Player.InMenu == 10) // MENU 10
                {
                    // Redrawing on each MCI packet keeps the car position column current while the
                    // player drives, refreshed at the 100 ms interval.
                    AutocrossXYZH(Player.UniqueID);
                }
                #endregion
            }
            catch
            {
                Console.WriteLine("IS_MCI_Update");
            }
        }
        #endregion
        /// <summary>
        /// Handles IS_MSO chat lines and recognises commands by how the colour-stripped text ends.
        /// A command must therefore be the whole message after the sender's name and colon.
        /// </summary>
        private void MessageOut(InSim insim, IS_MSO mso)
        {
            try
            {
                // The sender is looked up inside the try. Chat from the host itself (UCID 0, which
                // NewConnection never adds) ends in the catch below.
                clsConnection Player = Connections[GetUcid(mso.UCID)];
                // Removing each caret-digit pair turns ^7Name ^7: ^8build into Name : build, which
                // ends with ': build'.
                string Msg = Regex.Replace(mso.Msg, @"\^[0-9]", ""); // the host's form: ^7Name ^7: ^8text

                // The build command toggles the editor for the sender, like the IS_BFN path, and
                // needs no admin flag.
                if (Msg.EndsWith(": build"))
                {

                    Autocross(Player.UniqueID);
                }
                else if (Msg.EndsWith(": reinit") && Player.IsAdmin)
                {
                    // The reinit path first deletes ids 0 to 239 for the sender, one IS_BFN each
                    // (240 packets), so none of this instance's buttons stay on that player's
                    // screen.
                    for (byte clicker = 0; clicker < 240; clicker++)
                    {
                        IS_BFN b = new IS_BFN();
                        b.ReqI = 255;
                        b.UCID = Player.UniqueID;
                        b.ClickID = clicker;
                        insim.Send(b);
                    }

                    // Sent as a host command, so the notice goes to everyone before the link
                    // closes.
                    insim.Send("/msg ^1NOTE: ^8InSim Reinitialising.");
                    // Disconnect closes this instance's InSim link before a new instance opens its
                    // own.
                    insim.Disconnect();
                    // The new instance's constructor re-reads settings.txt, binds its handlers and
                    // connects with an empty Connections list, which its TINY requests refill.
                    // This method keeps no reference to the new instance.
                    Program Program = new Program();
                }
                else if (Msg.EndsWith(": !axclear") && Player.IsAdmin)
                {
                    // /axclear is sent as a host command and clears the whole layout, including
                    // objects other connections placed. The per-connection lists and counters are
                    // not reset by it.
                    insim.Send("/axclear");
                }
            }
            catch
            {
                Console.WriteLine("IS_MSO");
            }
        }
        #endregion
        ArrayList AutocrossObjectsServer = new ArrayList();

        /// <summary>
        /// Builds the Program, whose constructor connects and starts receiving. ReadKey then
        /// blocks, so the process stays alive until a key is pressed.
        /// </summary>
        public static void Main()
        {
            Program Program = new Program();
            Console.ReadKey();
        }

        /// <summary>
        /// These are fields of Program, shared by every connection, and each caller sets both just
        /// before computing its step. A multiplies the X step and B the Y step, each by +1 or −1.
        /// </summary>
        sbyte CartesianIndexA = 1; // for Width/Length -> X / Y
        sbyte CartesianIndexB = 1;
        /// <summary>
        /// Wires the handlers, loads the connection settings, connects and then requests the
        /// current connection and player lists. Handlers are bound before Initialize, and the TINY
        /// requests are sent after it because they need the open link.
        /// </summary>
        public Program()
        {
            // Binding packets to their methods
            #region Binding_Packets
            insim.Bind<IS_NCN>(NewConnection);
            insim.Bind<IS_NPL>(NewPlayer);
            insim.Bind<IS_PLL>(PlayerLeaves);
            insim.Bind<IS_CNL>(ConnectionLeft);
            // IS_AXM arrives because of the AXM flags set in Initialize below.
            insim.Bind<IS_AXM>(AutoXMultiple);
            insim.Bind<IS_BFN>(HideShowButtons);
            insim.Bind<IS_BTC>(ButtonClicked);
            insim.Bind<IS_BTT>(BttButton);
            // MCI is bound so the editor can follow car positions; ISF_MCI below makes the host
            // send it.
            insim.Bind<IS_MCI>(MultiCarInfo);
            insim.Bind<IS_MSO>(MessageOut);
            #endregion

            using StreamReader SR = new StreamReader("settings.txt");

            // Each line is matched by its leading keyword and cut at a fixed width. The file must
            // therefore use the forms Admin = value, Port = value and IP = value, with one space
            // on each side of the equals sign.
            string line = null;
            while ((line = SR.ReadLine()) != null)
            {
                // Because I can't substring the entire file :(
                // Admin
                if (line.StartsWith("Admin", StringComparison.Ordinal))
                {
                    // Remove(0, 8) drops the eight characters of 'Admin = ', so 'Admin = pass'
                    // gives 'pass'. Only this value is trimmed.
                    NewAdmin = line.Remove(0, 8).Trim();
                }
                // Port
                if (line.StartsWith("Port", StringComparison.Ordinal))
                {
                    // Remove(0, 7) drops 'Port = '. Convert.ToUInt16 throws on text that is not a
                    // whole number from 0 to 65535, which ends the constructor before connecting.
                    NewPort = Convert.ToUInt16(line.Remove(0, 7));
                }
                // IP
                if (line.StartsWith("IP", StringComparison.Ordinal))
                {
                    // Remove(0, 5) drops 'IP = '. The rest is used as the host untrimmed, so
                    // trailing spaces stay in it.
                    NewHost = line.Remove(0, 5);
                }
            }
            // The using declaration also disposes the reader when the constructor ends; closing
            // here releases the file before the network work starts.
            SR.Close();
            // ISF_AXM_LOAD and ISF_AXM_EDIT ask the host to report layout loads and edits as
            // IS_AXM. Interval is the MCI period in milliseconds, and IName is the name shown for
            // this program.
            insim.Initialize(new InSimSettings
            {
                Host = NewHost,
                Port = NewPort,
                Admin = NewAdmin,
                IName = "^3EvlaVex",
                Flags = InSimFlags.ISF_MCI | InSimFlags.ISF_AXM_LOAD | InSimFlags.ISF_AXM_EDIT,
                Interval = 100,
                Prefix = NewPrefix
            });
            insim.Send(new IS_TINY { ReqI = 255, SubT = TinyType.TINY_NCN }); // connection join request
            insim.Send(new IS_TINY { ReqI = 255, SubT = TinyType.TINY_NPL }); // player join request
            // Printed right after the requests are sent, without waiting for any reply from the
            // host.
            Console.WriteLine("EvlaVex AutocrossPlugin V1.0.2.1 Connected");
            // Sent as a host command, so every player sees that the plugin is connected.
            insim.Send("/msg ^8EvlaVex InSim Connected");
        }
        #region InSim Functions (Removes From List / New Connection)
        // Remove player from Sent / Received Lists
        private void RemoveFromConnectionsList(byte ucid)
        {
            // Starts from a new entry that is not in the list. When no UniqueID matches, Remove
            // finds nothing and the list is left unchanged. If two entries share the UCID, the
            // last one found is the one removed.
            clsConnection ToRemove = new clsConnection();
            foreach (var RemoveConn in Connections)
            {
                if (ucid == RemoveConn.UniqueID)
                {
                    ToRemove = RemoveConn;
                }
            }
            Connections.Remove(ToRemove);

        }
        /// <summary>
        /// Returns the list index of the first entry whose UniqueID equals UCID, not the UCID
        /// itself, or -1 when none matches. Callers index Connections with the result.
        /// </summary>
        public int GetUcid(int UCID)
        {
            for (int i = 0; i < Connections.Count; i++)
            {
                if (Connections[i].UniqueID == UCID)
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Runs the same search over PlayerID. PlayerLeaves writes 0 into PlayerID, so a lookup
        /// with PLID 0 can match any entry whose player has left the track.
        /// </summary>
        public int GetPlid(int PLID)
        {
            for (int i = 0; i < Connections.Count; i++)
            {
                if (Connections[i].PlayerID == PLID)
                {
                    return i;
                }
            }
            return -1;
        }
        #endregion
        #region Plugins
        #region Autocross Main Menu
        /// <summary>
        /// Toggles the editor for one connection by InMenu: 0 draws it and sets 10, 10 closes it,
        /// and any other value does nothing.
        /// </summary>
        public void Autocross(byte ucid)
        {
            clsConnection RealClient = Connections[GetUcid(ucid)];

            if (RealClient.InMenu == 0) // open editor
            {
                // These three synthetic clicks draw the default state before the frame is sent. Id
                // 6 selects the objects tab (AutocrossMenu 5) and draws its list, 123 picks the x8
                // multiplier and draws its row, and 101 picks the WL aligner. They run before
                // InMenu becomes 10; AutocrossClicks itself does not test InMenu.
                AutocrossClicks(RealClient.UniqueID, 6);
                AutocrossClicks(RealClient.UniqueID, 123);
                AutocrossClicks(RealClient.UniqueID, 101);

                // Canvas
                insim.Send(new IS_BTN
                {
                    ReqI = 255,
                    UCID = RealClient.UniqueID,
                    ClickID = 91,
                    BStyle = LIGHT,
                    T = 17, // top
                    L = 5, // left
                    W = 51, // width
                    H = 46, // height
                    Text = ""
                });
                // Canvas Objects
                insim.Send(new IS_BTN
                {
                    ReqI = 255,
                    UCID = RealClient.UniqueID,
                    ClickID = 92,
                    BStyle = DARK,
                    T = 17, // top
                    L = 5, // left
                    W = 51, // width
                    H = 46, // height
                    Text = ""
                });
                // Canvas Patterns
                insim.Send(new IS_BTN
                {
                    ReqI = 255,
                    UCID = RealClient.UniqueID,
                    ClickID = 93,
                    BStyle = DARK,
                    T = 17, // top
                    L = 5, // left
                    W = 51, // width
                    H = 46, // height
                    Text = ""
                });
                //Classic Variables
                string[] ObjectEditor =
                {
                    "Multiplier",
                    "Left/Right",
                    "Up/Down",
                    "Altitude",
                    "Heading",
                    "Indexer",
                    "Allign",
                    "Options"
                };
                // Draws the eight row labels at ids 110–117, five units apart from top 20. Each
                // control row lines up with one label: Left/Right at 25, Up/Down at 30, Altitude
                // at 35, Heading at 40, Indexer at 45, Allign at 50 and Options at 55.
                int Row = 0;
                // ButtonID and ButtonTop advance together, so id and row stay paired: 110 at 20,
                // 111 at 25, up to 117 at 55.
                byte ButtonID = 110;
                byte ButtonTop = 20;
                while (Row < ObjectEditor.Length)
                {
                    // Only the Multiplier label is a type-in button (TypeIn 10). Its text comes
                    // back as IS_BTT with id 110 and is handled in AutocrossBttClicks.
                    if (Row == 0)
                    {
                        insim.Send(new IS_BTN
                        {
                            ReqI = 255,
                            UCID = RealClient.UniqueID,
                            ClickID = ButtonID,
                            TypeIn = 10,
                            Caption = "16 = 1 metre",
                            BStyle = CLICK | LIGHT,
                            T = ButtonTop,
                            L = 7,
                            W = 12,
                            H = 5,
                            Text = "^0" + ObjectEditor[Row]
                        });
                    }
                    else
                    {
                        insim.Send(new IS_BTN
                        {
                            ReqI = 255,
                            UCID = RealClient.UniqueID,
                            ClickID = ButtonID,
                            BStyle = LIGHT,
                            T = ButtonTop,
                            L = 7,
                            W = 12,
                            H = 5,
                            Text = "^0" + ObjectEditor[Row]
                        });
                    }
                    ButtonID++;
                    ButtonTop = (byte)(ButtonTop + 5);
                    Row++;
                }
                // Object Editor Button
                ObjectEditor = new[]
                {
                    "^0‹", 
                    "^0^H¡¶", 
                    "^1-",  
                    "^1-"    
                };
                // The minus buttons take ids 130–133 on rows 25–40, and the plus buttons take
                // 134–137 on the same rows one column right. AutocrossClicks maps 130/134 to the
                // Left/Right row, 131/135 to Up/Down, 132/136 to Altitude and 133/137 to Heading.
                Row = 0;
                ButtonID = 130;
                ButtonTop = 25;
                while (Row < ObjectEditor.Length)
                {
                    insim.Send(new IS_BTN
                    {
                        ReqI = 255,
                        UCID = RealClient.UniqueID,
                        ClickID = ButtonID,
                        BStyle = CLICK | LIGHT,
                        T = ButtonTop,
                        L = 19,
                        W = 6,
                        H = 5,
                        Text = ObjectEditor[Row]
                    });
                    ButtonID++;
                    ButtonTop = (byte)(ButtonTop + 5);
                    Row++;
                }
                // The plus column reuses the same loop shape with ids from 134 and left 25.
                ObjectEditor = new[]
                {
                    "^0›",
                    "^0^H¡¿",
                    "^2+", 
                    "^2+" 
                };
                Row = 0;
                ButtonID = 134;
                ButtonTop = 25;
                while (Row < ObjectEditor.Length)
                {
                    insim.Send(new IS_BTN
                    {
                        ReqI = 255,
                        UCID = RealClient.UniqueID,
                        ClickID = ButtonID,
                        BStyle = CLICK | LIGHT,
                        T = ButtonTop,
                        L = 25,
                        W = 6,
                        H = 5,
                        Text = ObjectEditor[Row]
                    });
                    ButtonID++;
                    ButtonTop = (byte)(ButtonTop + 5);
                    Row++;
                }
                // Add/Delete Button
                insim.Send(new IS_BTN
                {
                    ReqI = 255,
                    UCID = RealClient.UniqueID,
                    ClickID = 150,
                    BStyle = CLICK | LIGHT,
                    T = 55,
                    L = 19,
                    W = 12,
                    H = 5,
                    Text = "^2Add"
                });
                // Del uses id 151 beside Add (150) on the Options row at 55, and both are handled
                // in AutocrossClicks.
                insim.Send(new IS_BTN
                {
                    ReqI = 255,
                    UCID = RealClient.UniqueID,
                    ClickID = 151,
                    BStyle = CLICK | LIGHT,
                    T = 55,
                    L = 31,
                    W = 12,
                    H = 5,
                    Text = "^1Del"
                });
                // Close uses id 239, which AutocrossClicks tests before its switch. CloseEditor's
                // sweep stops just below 240, so this is the highest id it removes.
                insim.Send(new IS_BTN
                {
                    ReqI = 255,
                    UCID = RealClient.UniqueID,
                    ClickID = 239,
                    BStyle = CLICK | LIGHT | C1,
                    T = 55,
                    L = 43,
                    W = 11,
                    H = 5,
                    Text = "Close"
                });
                // Editing starts from the car's position in layout units, as last converted from
                // MCI. The first Add therefore places an object one aligner step from where the
                // player is.
                RealClient.objX = RealClient.axmX;
                RealClient.objY = RealClient.axmY;
                RealClient.objZ = RealClient.axmZ;
                RealClient.objH = RealClient.axmH;

                // The object lists keep one more entry than AutocrossObjectsAdded, because this
                // zero entry sits at index 0. Index AutocrossObjectsAdded therefore always names
                // the last entry, which the move buttons and undo work on. With one object added,
                // the lists hold two entries and index 1 is that object. The entry is added only
                // when the lists are empty, so reopening the editor keeps earlier objects.
                if (RealClient.ObjectArrayX.Count == 0)
                {
                    RealClient.ObjectArrayX.Add(0);
                    RealClient.ObjectArrayY.Add(0);
                    RealClient.ObjectArrayZ.Add(0);
                    RealClient.ObjectArrayH.Add(0);
                    RealClient.ObjectArrayIndex.Add(0);
                    RealClient.ObjectArrayFlag.Add(0);
                }

                // Set only after every editor button has been sent. Clicks, typing and MCI redraws
                // for this connection are routed to the editor from then on.
                RealClient.InMenu = 10;
            }
            else if (RealClient.InMenu == 10) // close editor
            {
                CloseEditor(RealClient.UniqueID);
            }
        }
        /// <summary>
        /// Resetting InMenu to 0 stops clicks, typing and MCI redraws from reaching the editor. The
        /// object lists, counters and settings on the entry are kept, so reopening continues from
        /// them, except that Autocross resets the obj* position to the car.
        /// </summary>
        public void CloseEditor(byte ucid)
        {
            // The entry is fetched because InMenu is reset on it at the end; the packets only need
            // the UCID.
            clsConnection RealClient = Connections[GetUcid(ucid)];
            
            for (byte clicker = 1; clicker < 240; clicker++) // removing all buttons of editor (Can't assume it has all, so we do ALL)
            {
                insim.Send(new IS_BFN
                {
                    ReqI = 255,
                    UCID = ucid,
                    ClickID = clicker
                });
            }
            RealClient.InMenu = 0;
        }
       
        #endregion
        // XYZH Visions
        private void AutocrossXYZH(byte ucid)
        {
            // Redraws the readout columns. Ids 138–141 show the editing position and 142–145 the
            // car position, both on rows 25–40 beside the matching minus and plus buttons, and ids
            // 146–149 show the typed step values. MCI_Update calls it on each car update while the
            // editor is open, so all of these refresh together.
            clsConnection RealClient = Connections[GetUcid(ucid)];
            // Altitude is shown in metres at 4 units per metre, as the A: caption states: objZ 10
            // shows as 2.5m.
            double rac = RealClient.objZ / 4.0;
            // The heading byte is turned into degrees by dividing by 0.71, close to 256/360, so
            // objH 64 shows as 90° (64 / 0.71 ≈ 90.1).
            string[] XYZHServer = new[]  { "^3" + RealClient.objX, "^6" + RealClient.objY, "^4" + RealClient.objZ + " ^8- " + rac + "m", "^5" + RealClient.objH + " ^8- " + Math.Round(RealClient.objH / 0.71, 0) + "°"};
            // grabj is the button id and grabk the top. Both step once per value, so X, Y, Z and H
            // land on rows 25, 30, 35 and 40.
            byte grabi = 0;
            byte grabj = 138;
            byte grabk = 25;
            for (; grabi < XYZHServer.Length; grabi++)
            {
                insim.Send(new IS_BTN
                {
                    ReqI = 255,
                    UCID = RealClient.UniqueID,
                    ClickID = grabj,
                    BStyle = LIGHT,
                    T = grabk,
                    L = 31,
                    W = 12,
                    H = 5,
                    Text = XYZHServer[grabi]
                });
                grabj++;
                grabk = (byte)(grabk + 5);
            }
            // The car position is shown in the same units, as MultiCarInfo converted it, so the
            // two columns can be compared directly.
            XYZHServer = new[]  { "" + RealClient.axmX, "" + RealClient.axmY, "" + RealClient.axmZ, "" + RealClient.axmH };
            grabi = 0;
            grabj = 142;
            grabk = 25;
            for (; grabi < XYZHServer.Length; grabi++)
            {
                insim.Send(new IS_BTN
                {
                    ReqI = 255,
                    UCID = RealClient.UniqueID,
                    ClickID = grabj,
                    BStyle = LIGHT,
                    T = grabk,
                    L = 43,
                    W = 11,
                    H = 5,
                    Text = "^0" + XYZHServer[grabi]
                });
                grabj++;
                grabk = (byte)(grabk + 5);
            }
            // The width and length type-ins (146, 147) show the step LogObject uses for the WL/WR
            // and LU/LD aligners. GetObjWidth and GetObjLength fill them when an object is picked,
            // and typing overrides them until the next pick.
            insim.Send(new IS_BTN
            {
                ReqI = 255,
                UCID = RealClient.UniqueID,
                ClickID = 146,
                TypeIn = 10,
                Caption = "16 = 1 metre",
                BStyle = CLICK | LIGHT,
                T = 45,
                L = 19,
                W = 9,
                H = 5,
                Text = "^0W:" + RealClient.ObjectW
            });
            insim.Send(new IS_BTN
            {
                ReqI = 255,
                UCID = RealClient.UniqueID,
                ClickID = 147,
                TypeIn = 10,
                Caption = "16 = 1 metre",
                BStyle = CLICK | LIGHT,
                T = 45,
                L = 28,
                W = 9,
                H = 5,
                Text = "^0L:" + RealClient.ObjectL
            });
            // The A: and H: type-ins (148, 149) show objZindexer and objHindexer, which LogObject
            // adds to altitude and heading on every regular Add.
            insim.Send(new IS_BTN
            {
                ReqI = 255,
                UCID = RealClient.UniqueID,
                ClickID = 148,
                TypeIn = 10,
                Caption = "4 = 1 metre",
                BStyle = CLICK | LIGHT,
                T = 45,
                L = 37,
                W = 9,
                H = 5,
                Text = "^0A:" + RealClient.objZindexer
            });
            // The H: caption gives one unit as 1.40625 degrees, which is 360 / 256. The same ratio
            // appears as 0.7111 units per degree in the step maths.
            insim.Send(new IS_BTN
            {
                ReqI = 255,
                UCID = RealClient.UniqueID,
                ClickID = 149,
                TypeIn = 10,
                Caption = "1 = 1,40625 degrees",
                BStyle = CLICK | LIGHT,
                T = 45,
                L = 46,
                W = 8,
                H = 5,
                Text = "^0H:" + RealClient.objHindexer
            });
        }
        #region Autocross Clicks
        /// <summary>
        /// Applies one left click on editor button clickid for the connection. Tab, multiplier,
        /// aligner, move, Add and Del ids are handled in the switch. Afterwards any id from 11 to
        /// 32 is treated as a pick from the open tab's list. Autocross calls this directly with ids
        /// 6, 123 and 101 to draw the default state, and AutocrossBttClicks calls it with 123 and
        /// 128 to redraw the multiplier row.
        /// </summary>
        public void AutocrossClicks(byte ucid, byte clickid) //THIRD BOX IS ACTION SEQUENCE FOR SECOND BOX
        {
            clsConnection RealClient = Connections[GetUcid(ucid)];

            // Close is tested before the switch, so id 239 never reaches the list-pick step below.
            if (clickid == 239)
            {
                CloseEditor(RealClient.UniqueID);
            }
            else
            { 
            switch (clickid)
            {
                case 1: //Press Pattern 
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                    // Tabs use ids 1–7, so subtracting 1 gives AutocrossMenu 0–6, the case used by
                    // AutocrossEditorUpdate and the pick step below. objFlag is reset so a colour
                    // or width flag chosen in one tab does not carry into another.
                    RealClient.AutocrossMenu = (byte)(clickid - 1);
                    RealClient.objFlag = 0;

                    // The seven tab names, in AutocrossMenu order.
                    string[] ObjectMenus = new[] { "patterns", "chalk", "cones", "tyres", "markers", "objects", "marshall" };
                    // Tabs are drawn left to right from left 60 on the top row, 20 units wide
                    // each. The selected tab gets ^7 and the others ^0.
                    int grabi = 0;
                    byte grabj = 1;
                    byte grabk = 60;
                    for (; grabi < ObjectMenus.Length; grabi++)
                    {
                        if (RealClient.AutocrossMenu == grabi)
                        {
                            insim.Send(new IS_BTN
                            {
                                ReqI = 255,
                                UCID = RealClient.UniqueID,
                                ClickID = grabj,
                                BStyle = CLICK | LIGHT,
                                T = 0,
                                L = grabk,
                                W = 20,
                                H = 5,
                                Text = "^7" + ObjectMenus[grabi]
                            });
                        }
                        else
                        {
                            insim.Send(new IS_BTN
                            {
                                ReqI = 255,
                                UCID = RealClient.UniqueID,
                                ClickID = grabj,
                                BStyle = CLICK | LIGHT,
                                T = 0,
                                L = grabk,
                                W = 20,
                                H = 5,
                                Text = "^0" + ObjectMenus[grabi]
                            });
                        }
                        grabj++;
                        grabk = (byte)(grabk + 20);
                    }
                    // The tab id passed as clickid is below every list id (11 and up), so the new
                    // tab's list is drawn with nothing highlighted.
                    AutocrossEditorUpdate(ucid, clickid);
                    break;
                case 41: // Pattern Add
                    // Add is refused when the pattern would take PatternObjectsAdded past
                    // PatternObjectsMax. Lines count PatternObjectsToAdd, squares count SquareSide
                    // * 4 and circles count 360 / CircleEdgeSpace. For example, a circle with
                    // spacing 10 counts 36 objects.
                    switch (RealClient.Pattern)
                    {
                        case 1:
                        case 2:
                        case 5:
                            if (RealClient.PatternObjectsAdded + RealClient.PatternObjectsToAdd <= PatternObjectsMax)
                            {
                                AutocrossPatterns(RealClient.UniqueID);
                            }
                            else
                            {
                                // The error goes only to this connection through IS_MTC, and
                                // nothing is sent to the layout.
                                insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Error. Max PatternObjects allowed: ^3" + PatternObjectsMax });
                            }
                            break;
                        case 3:
                            if (RealClient.PatternObjectsAdded + RealClient.SquareSide * 4 <= PatternObjectsMax)
                            {
                                AutocrossPatterns(RealClient.UniqueID);
                            }
                            else
                            {
                                insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Error. Max PatternObjects allowed: ^3" + PatternObjectsMax });
                            }
                            break;
                        case 4:
                            // The division uses the current CircleEdgeSpace, which
                            // AutocrossBttClicks never sets to a typed 0.
                            if (RealClient.PatternObjectsAdded + 360 / RealClient.CircleEdgeSpace <= PatternObjectsMax)
                            {
                                AutocrossPatterns(RealClient.UniqueID);
                            }
                            else
                            {
                                insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Error. Max PatternObjects allowed: ^3" + PatternObjectsMax });
                            }
                            break;
                    }
                    break;
                case 42: // Pattern Delete
                    // Each stored pattern object is deleted by resending exactly the values it was
                    // added with. The count is taken before the lists are cleared, so the message
                    // can report it.
                    int PatternCount = RealClient.PatternArrayX.Count;
                    for (int i = 0; i < PatternCount; i++)
                    {
                        // One packet per object keeps each delete matched to one stored record.
                        IS_AXM PatternDel = new IS_AXM();
                        PatternDel.PMOAction = ActionFlags.PMO_DEL_OBJECTS;
                        PatternDel.Info.Add(new ObjectInfo { X = (short)RealClient.PatternArrayX[i], Y = (short)RealClient.PatternArrayY[i], Zchar = (short)RealClient.PatternArrayZ[i], Heading = (byte)RealClient.PatternArrayH[i], Index = (byte)RealClient.PatternArrayIndex[i], Flags = (byte)RealClient.PatternArrayFlag[i] });
                        insim.Send(PatternDel);
                        // Every add in AutocrossPatterns pairs one list entry with one increment,
                        // so counting down once per entry brings the counter back to zero.
                        RealClient.PatternObjectsAdded--;
                    }
                    // All six lists are cleared together, which keeps them the same length.
                    RealClient.PatternArrayX.Clear();
                    RealClient.PatternArrayY.Clear();
                    RealClient.PatternArrayZ.Clear();
                    RealClient.PatternArrayH.Clear();
                    RealClient.PatternArrayIndex.Clear();
                    RealClient.PatternArrayFlag.Clear();
                    insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7All " + PatternCount + " PatternObjects were deleted." });
                    break;
                case 120: //Set Multiplier
                case 121:
                case 122:
                case 123:
                case 124:
                case 125:
                case 126:
                case 127:
                case 128:
                    // Ids 120–126 set the powers of two from 1 to 64. Id 127 is the single wide
                    // button shown for a typed multiplier above 64; clicking it falls back to x8
                    // and removes that button. Id 128 has no case and keeps the current value, and
                    // AutocrossBttClicks uses it to redraw after storing a typed value.
                    switch (clickid)
                    {
                        case 120:
                            RealClient.AutocrossMultiplier = 1;
                            break;
                        case 121:
                            RealClient.AutocrossMultiplier = 2;
                            break;
                        case 122:
                            RealClient.AutocrossMultiplier = 4;
                            break;
                        case 123:
                            RealClient.AutocrossMultiplier = 8;
                            break;
                        case 124:
                            RealClient.AutocrossMultiplier = 16;
                            break;
                        case 125:
                            RealClient.AutocrossMultiplier = 32;
                            break;
                        case 126:
                            RealClient.AutocrossMultiplier = 64;
                            break;
                        case 127:
                            RealClient.AutocrossMultiplier = 8;
                            // Id 127 is only on screen while a typed multiplier above 64 is
                            // active, so it is removed before the preset row is drawn again.
                            insim.Send(new IS_BFN
                            {
                                ReqI = 255,
                                UCID = RealClient.UniqueID,
                                ClickID = 127,
                            });
                            break;
                    }
                    ObjectMenus = new[] {"x1", "x2", "x4", "x8", "x16", "x32", "x64"};
                    // Values up to 64 draw the seven preset buttons at ids 120–126, 5 units apart
                    // from left 19 on row 20, with the matching one light. A typed value such as
                    // 100 instead hides them and shows one 35-wide button reading x100 under id
                    // 127.
                    if (RealClient.AutocrossMultiplier < 65)
                    {
                        grabi = 0;
                        grabj = 120;
                        grabk = 19;
                        byte grabl = 20;
                        for (; grabi < ObjectMenus.Length; grabi++)
                        {
                            if (ObjectMenus[grabi] == "x" + RealClient.AutocrossMultiplier)
                            {
                                insim.Send(new IS_BTN
                                {
                                    ReqI = 255,
                                    UCID = RealClient.UniqueID,
                                    ClickID = grabj,
                                    BStyle = CLICK | LIGHT,
                                    T = grabl,
                                    L = grabk,
                                    W = 5,
                                    H = 5,
                                    Text = "^7" + ObjectMenus[grabi]
                                });
                            }
                            else
                            {
                                insim.Send(new IS_BTN
                                {
                                    ReqI = 255,
                                    UCID = RealClient.UniqueID,
                                    ClickID = grabj,
                                    BStyle = CLICK | DARK,
                                    T = grabl,
                                    L = grabk,
                                    W = 5,
                                    H = 5,
                                    Text = ObjectMenus[grabi]
                                });
                            }
                            grabj++;
                            grabk = (byte)(grabk + 5);
                        }
                    }
                    else /*Used when multiplier is too high*/
                    {
                        // The seven preset buttons are removed one by one so only the wide button
                        // at 127 remains on row 20.
                        insim.Send(new IS_BFN
                        {
                            ReqI = 255,
                            UCID = RealClient.UniqueID,
                            ClickID = 120,
                        });
                        insim.Send(new IS_BFN
                        {
                            ReqI = 255,
                            UCID = RealClient.UniqueID,
                            ClickID = 121,
                        });
                        insim.Send(new IS_BFN
                        {
                            ReqI = 255,
                            UCID = RealClient.UniqueID,
                            ClickID = 122,
                        });
                        insim.Send(new IS_BFN
                        {
                            ReqI = 255,
                            UCID = RealClient.UniqueID,
                            ClickID = 123,
                        });
                        insim.Send(new IS_BFN
                        {
                            ReqI = 255,
                            UCID = RealClient.UniqueID,
                            ClickID = 124,
                        });
                        insim.Send(new IS_BFN
                        {
                            ReqI = 255,
                            UCID = RealClient.UniqueID,
                            ClickID = 125,
                        });
                        insim.Send(new IS_BFN
                        {
                            ReqI = 255,
                            UCID = RealClient.UniqueID,
                            ClickID = 126,
                        });
                        insim.Send(new IS_BTN
                        {
                            ReqI = 255,
                            UCID = RealClient.UniqueID,
                            ClickID = 127,
                            BStyle = CLICK | DARK,
                            T = 20,
                            L = 19,
                            W = 35,
                            H = 5,
                            Text = "^7x" + RealClient.AutocrossMultiplier
                        });
                    }
                    break;
                case 101: //Press Alligner
                case 102:
                case 103:
                case 104:
                    // Aligner ids 101–104 give ObjectAlligner 1–4, in the order WL, WR, LU, LD
                    // drawn on row 50. LogObject chooses the step direction from this value.
                    RealClient.ObjectAlligner = (byte)(clickid - 100);
                    ObjectMenus = new[] { "WL", "WR", "LU", "LD" };
                    grabi = 0;
                    grabj = 101;
                    grabk = 19;
                    // Aligner buttons sit on row 50, 9 units apart from left 19, each 8 wide.
                    byte grablight = 50;
                    for (; grabi < ObjectMenus.Length; grabi++)
                    {
                        if (grabi + 1 == RealClient.ObjectAlligner)
                        {
                            insim.Send(new IS_BTN
                            {
                                ReqI = 255,
                                UCID = RealClient.UniqueID,
                                ClickID = grabj,
                                BStyle = CLICK | LIGHT,
                                T = grablight,
                                L = grabk,
                                W = 8,
                                H = 5,
                                Text = "^7" + ObjectMenus[grabi]
                            });
                        }
                        else
                        {
                            insim.Send(new IS_BTN
                            {
                                ReqI = 255,
                                UCID = RealClient.UniqueID,
                                ClickID = grabj,
                                BStyle = CLICK | DARK,
                                T = grablight,
                                L = grabk,
                                W = 8,
                                H = 5,
                                Text = ObjectMenus[grabi]
                            });
                        }
                        grabj++;
                        grabk = (byte)(grabk + 9);
                    }
                    break;
                case 130: //- X
                    // Each move button removes the current object from the layout and from the end
                    // of the object lists. It then moves the editing position by
                    // AutocrossMultiplier units and adds the object back. The object appears to
                    // slide while AutocrossObjectsAdded ends where it started.
                    IS_AXM axm = new IS_AXM();
                    axm.PMOAction = ActionFlags.PMO_DEL_OBJECTS;
                    axm.Info.Add(new ObjectInfo { X = RealClient.objX, Y = RealClient.objY, Zchar = RealClient.objZ, Heading = RealClient.objH, Index = RealClient.objIndex, Flags = RealClient.objFlag });
                    insim.Send(axm);
                    // Index AutocrossObjectsAdded is the last list entry because of the extra
                    // entry at index 0. This drops the record of the object just deleted, and the
                    // add below appends the moved one.
                    RealClient.ObjectArrayX.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayY.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayZ.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayH.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayIndex.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayFlag.RemoveAt(RealClient.AutocrossObjectsAdded);

                    RealClient.AutocrossObjectsAdded--;

                    // With signs +1 on both axes, the step is AutocrossMultiplier along the
                    // heading. X changes by cos and Y by sin of objH, turned into radians via
                    // degrees (objH / 0.7111 gives degrees, times π/180). With objH 0 and
                    // multiplier 8 the position moves X +8, Y 0; with objH 64 (90°) it moves Y +8.
                    CartesianIndexA = 1;
                    CartesianIndexB = 1;

                    // The short cast truncates toward zero, so small steps at an angle can vanish.
                    // Multiplier 1 at objH 32 (45°) gives 0.707 on each axis, which truncates to
                    // 0.
                    RealClient.objXindexer = (short)(RealClient.AutocrossMultiplier * Math.Cos(0.017453292519943295 * RealClient.objH / 0.7111111111111111) * CartesianIndexA);
                    RealClient.objYindexer = (short)(RealClient.AutocrossMultiplier * Math.Sin(0.017453292519943295 * RealClient.objH / 0.7111111111111111) * CartesianIndexB);

                    // The step is kept in objXindexer and objYindexer, which LogObject also
                    // overwrites with its own steps.
                    RealClient.objX += RealClient.objXindexer;
                    RealClient.objY += RealClient.objYindexer;

                    // The moved object is sent as a fresh add with the same index and flag.
                    axm = new IS_AXM();
                    axm.PMOAction = ActionFlags.PMO_ADD_OBJECTS;
                    axm.Info.Add(new ObjectInfo { X = RealClient.objX, Y = RealClient.objY, Zchar = RealClient.objZ, Heading = RealClient.objH, Index = RealClient.objIndex, Flags = RealClient.objFlag });
                    insim.Send(axm);
                    RealClient.ObjectArrayX.Add(RealClient.objX);
                    RealClient.ObjectArrayY.Add(RealClient.objY);
                    RealClient.ObjectArrayZ.Add(RealClient.objZ);
                    RealClient.ObjectArrayH.Add(RealClient.objH);
                    RealClient.ObjectArrayIndex.Add(RealClient.objIndex);
                    RealClient.ObjectArrayFlag.Add(RealClient.objFlag);

                    // This restores the count from before the move.
                    RealClient.AutocrossObjectsAdded++;
                    break;
                case 134: //+ X
                    axm = new IS_AXM();
                    axm.PMOAction = ActionFlags.PMO_DEL_OBJECTS;
                    axm.Info.Add(new ObjectInfo { X = RealClient.objX, Y = RealClient.objY, Zchar = RealClient.objZ, Heading = RealClient.objH, Index = RealClient.objIndex, Flags = RealClient.objFlag });
                    insim.Send(axm);
                    RealClient.ObjectArrayX.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayY.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayZ.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayH.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayIndex.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayFlag.RemoveAt(RealClient.AutocrossObjectsAdded);

                    RealClient.AutocrossObjectsAdded--;

                    // Both signs −1 reverse the case 130 step: objH 0 and multiplier 8 move X by
                    // −8.
                    CartesianIndexA = -1;
                    CartesianIndexB = -1;

                    RealClient.objXindexer = (short)(RealClient.AutocrossMultiplier * Math.Cos(0.017453292519943295 * RealClient.objH / 0.7111111111111111) * CartesianIndexA);
                    RealClient.objYindexer = (short)(RealClient.AutocrossMultiplier * Math.Sin(0.017453292519943295 * RealClient.objH / 0.7111111111111111) * CartesianIndexB);

                    RealClient.objX += RealClient.objXindexer;
                    RealClient.objY += RealClient.objYindexer;

                    axm = new IS_AXM();
                    axm.PMOAction = ActionFlags.PMO_ADD_OBJECTS;
                    axm.Info.Add(new ObjectInfo { X = RealClient.objX, Y = RealClient.objY, Zchar = RealClient.objZ, Heading = RealClient.objH, Index = RealClient.objIndex, Flags = RealClient.objFlag });
                    insim.Send(axm);
                    RealClient.ObjectArrayX.Add(RealClient.objX);
                    RealClient.ObjectArrayY.Add(RealClient.objY);
                    RealClient.ObjectArrayZ.Add(RealClient.objZ);
                    RealClient.ObjectArrayH.Add(RealClient.objH);
                    RealClient.ObjectArrayIndex.Add(RealClient.objIndex);
                    RealClient.ObjectArrayFlag.Add(RealClient.objFlag);

                    RealClient.AutocrossObjectsAdded++;
                    break;
                case 131: //- Y
                    axm = new IS_AXM();
                    axm.PMOAction = ActionFlags.PMO_DEL_OBJECTS;
                    axm.Info.Add(new ObjectInfo { X = RealClient.objX, Y = RealClient.objY, Zchar = RealClient.objZ, Heading = RealClient.objH, Index = RealClient.objIndex, Flags = RealClient.objFlag });
                    insim.Send(axm);
                    RealClient.ObjectArrayX.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayY.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayZ.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayH.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayIndex.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayFlag.RemoveAt(RealClient.AutocrossObjectsAdded);

                    RealClient.AutocrossObjectsAdded--;

                    // Sin and cos swap, so this steps across the heading: X gains the multiplier
                    // times sin and Y loses the multiplier times cos. With objH 0 and multiplier
                    // 8, Y moves by −8.
                    CartesianIndexA = 1;
                    CartesianIndexB = -1;

                    RealClient.objXindexer = (short)(RealClient.AutocrossMultiplier * Math.Sin(0.017453292519943295 * RealClient.objH / 0.7111111111111111) * CartesianIndexA);
                    RealClient.objYindexer = (short)(RealClient.AutocrossMultiplier * Math.Cos(0.017453292519943295 * RealClient.objH / 0.7111111111111111) * CartesianIndexB);

                    RealClient.objX += RealClient.objXindexer;
                    RealClient.objY += RealClient.objYindexer;

                    axm = new IS_AXM();
                    axm.PMOAction = ActionFlags.PMO_ADD_OBJECTS;
                    axm.Info.Add(new ObjectInfo { X = RealClient.objX, Y = RealClient.objY, Zchar = RealClient.objZ, Heading = RealClient.objH, Index = RealClient.objIndex, Flags = RealClient.objFlag });
                    insim.Send(axm);
                    RealClient.ObjectArrayX.Add(RealClient.objX);
                    RealClient.ObjectArrayY.Add(RealClient.objY);
                    RealClient.ObjectArrayZ.Add(RealClient.objZ);
                    RealClient.ObjectArrayH.Add(RealClient.objH);
                    RealClient.ObjectArrayIndex.Add(RealClient.objIndex);
                    RealClient.ObjectArrayFlag.Add(RealClient.objFlag);

                    RealClient.AutocrossObjectsAdded++;
                    break;
                case 135: //+ Y
                    axm = new IS_AXM();
                    axm.PMOAction = ActionFlags.PMO_DEL_OBJECTS;
                    axm.Info.Add(new ObjectInfo { X = RealClient.objX, Y = RealClient.objY, Zchar = RealClient.objZ, Heading = RealClient.objH, Index = RealClient.objIndex, Flags = RealClient.objFlag });
                    insim.Send(axm);
                    RealClient.ObjectArrayX.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayY.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayZ.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayH.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayIndex.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayFlag.RemoveAt(RealClient.AutocrossObjectsAdded);

                    RealClient.AutocrossObjectsAdded--;

                    // The opposite of case 131: with objH 0 and multiplier 8, Y moves by +8, and
                    // with objH 64, X moves by −8.
                    CartesianIndexA = -1;
                    CartesianIndexB = 1;

                    RealClient.objXindexer = (short)(RealClient.AutocrossMultiplier * Math.Sin(0.017453292519943295 * RealClient.objH / 0.7111111111111111) * CartesianIndexA);
                    RealClient.objYindexer = (short)(RealClient.AutocrossMultiplier * Math.Cos(0.017453292519943295 * RealClient.objH / 0.7111111111111111) * CartesianIndexB);

                    RealClient.objX += RealClient.objXindexer;
                    RealClient.objY += RealClient.objYindexer;

                    axm = new IS_AXM();
                    axm.PMOAction = ActionFlags.PMO_ADD_OBJECTS;
                    axm.Info.Add(new ObjectInfo { X = RealClient.objX, Y = RealClient.objY, Zchar = RealClient.objZ, Heading = RealClient.objH, Index = RealClient.objIndex, Flags = RealClient.objFlag });
                    insim.Send(axm);
                    RealClient.ObjectArrayX.Add(RealClient.objX);
                    RealClient.ObjectArrayY.Add(RealClient.objY);
                    RealClient.ObjectArrayZ.Add(RealClient.objZ);
                    RealClient.ObjectArrayH.Add(RealClient.objH);
                    RealClient.ObjectArrayIndex.Add(RealClient.objIndex);
                    RealClient.ObjectArrayFlag.Add(RealClient.objFlag);

                    RealClient.AutocrossObjectsAdded++;
                    break;
                case 132: // - Altitude
                    axm = new IS_AXM();
                    axm.PMOAction = ActionFlags.PMO_DEL_OBJECTS;
                    axm.Info.Add(new ObjectInfo { X = RealClient.objX, Y = RealClient.objY, Zchar = RealClient.objZ, Heading = RealClient.objH, Index = RealClient.objIndex, Flags = RealClient.objFlag });
                    insim.Send(axm);
                    RealClient.ObjectArrayX.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayY.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayZ.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayH.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayIndex.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayFlag.RemoveAt(RealClient.AutocrossObjectsAdded);

                    RealClient.AutocrossObjectsAdded--;

                    // Altitude changes by the multiplier in Z units, 4 per metre as the A: caption
                    // states, so x8 lowers the object 2 m.
                    RealClient.objZ = (short)(RealClient.objZ - RealClient.AutocrossMultiplier);

                    axm = new IS_AXM();
                    axm.PMOAction = ActionFlags.PMO_ADD_OBJECTS;

                    axm.Info.Add(new ObjectInfo { X = RealClient.objX, Y = RealClient.objY, Zchar = RealClient.objZ, Heading = RealClient.objH, Index = RealClient.objIndex, Flags = RealClient.objFlag });
                    insim.Send(axm);
                    RealClient.ObjectArrayX.Add(RealClient.objX);
                    RealClient.ObjectArrayY.Add(RealClient.objY);
                    RealClient.ObjectArrayZ.Add(RealClient.objZ);
                    RealClient.ObjectArrayH.Add(RealClient.objH);
                    RealClient.ObjectArrayIndex.Add(RealClient.objIndex);
                    RealClient.ObjectArrayFlag.Add(RealClient.objFlag);

                    RealClient.AutocrossObjectsAdded++;
                    break;
                case 136: // + Altitude
                    axm = new IS_AXM();
                    axm.PMOAction = ActionFlags.PMO_DEL_OBJECTS;
                    axm.Info.Add(new ObjectInfo { X = RealClient.objX, Y = RealClient.objY, Zchar = RealClient.objZ, Heading = RealClient.objH, Index = RealClient.objIndex, Flags = RealClient.objFlag });
                    insim.Send(axm);
                    RealClient.ObjectArrayX.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayY.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayZ.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayH.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayIndex.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayFlag.RemoveAt(RealClient.AutocrossObjectsAdded);

                    RealClient.AutocrossObjectsAdded--;

                    // The upward step mirrors case 132: objZ 10 with x4 becomes 14, shown as 3.5m.
                    RealClient.objZ = (short)(RealClient.objZ + RealClient.AutocrossMultiplier);

                    axm = new IS_AXM();
                    axm.PMOAction = ActionFlags.PMO_ADD_OBJECTS;
                    axm.Info.Add(new ObjectInfo { X = RealClient.objX, Y = RealClient.objY, Zchar = RealClient.objZ, Heading = RealClient.objH, Index = RealClient.objIndex, Flags = RealClient.objFlag });
                    insim.Send(axm);
                    RealClient.ObjectArrayX.Add(RealClient.objX);
                    RealClient.ObjectArrayY.Add(RealClient.objY);
                    RealClient.ObjectArrayZ.Add(RealClient.objZ);
                    RealClient.ObjectArrayH.Add(RealClient.objH);
                    RealClient.ObjectArrayIndex.Add(RealClient.objIndex);
                    RealClient.ObjectArrayFlag.Add(RealClient.objFlag);

                    RealClient.AutocrossObjectsAdded++;
                    break;
                case 133: // - Heading
                    axm = new IS_AXM();
                    axm.PMOAction = ActionFlags.PMO_DEL_OBJECTS;
                    axm.Info.Add(new ObjectInfo { X = RealClient.objX, Y = RealClient.objY, Zchar = RealClient.objZ, Heading = RealClient.objH, Index = RealClient.objIndex, Flags = RealClient.objFlag });
                    insim.Send(axm);
                    RealClient.ObjectArrayX.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayY.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayZ.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayH.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayIndex.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayFlag.RemoveAt(RealClient.AutocrossObjectsAdded);

                    RealClient.AutocrossObjectsAdded--;

                    // The byte cast wraps the heading around the full circle: objH 4 minus
                    // multiplier 8 gives 252, about 355 degrees.
                    RealClient.objH = (byte)(RealClient.objH - RealClient.AutocrossMultiplier);

                    axm = new IS_AXM();
                    axm.PMOAction = ActionFlags.PMO_ADD_OBJECTS;
                    axm.Info.Add(new ObjectInfo { X = RealClient.objX, Y = RealClient.objY, Zchar = RealClient.objZ, Heading = RealClient.objH, Index = RealClient.objIndex, Flags = RealClient.objFlag });
                    insim.Send(axm);
                    RealClient.ObjectArrayX.Add(RealClient.objX);
                    RealClient.ObjectArrayY.Add(RealClient.objY);
                    RealClient.ObjectArrayZ.Add(RealClient.objZ);
                    RealClient.ObjectArrayH.Add(RealClient.objH);
                    RealClient.ObjectArrayIndex.Add(RealClient.objIndex);
                    RealClient.ObjectArrayFlag.Add(RealClient.objFlag);

                    RealClient.AutocrossObjectsAdded++;
                    break;
                case 137: // + Heading
                    axm = new IS_AXM();
                    axm.PMOAction = ActionFlags.PMO_DEL_OBJECTS;
                    axm.Info.Add(new ObjectInfo { X = RealClient.objX, Y = RealClient.objY, Zchar = RealClient.objZ, Heading = RealClient.objH, Index = RealClient.objIndex, Flags = RealClient.objFlag });
                    insim.Send(axm);
                    RealClient.ObjectArrayX.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayY.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayZ.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayH.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayIndex.RemoveAt(RealClient.AutocrossObjectsAdded);
                    RealClient.ObjectArrayFlag.RemoveAt(RealClient.AutocrossObjectsAdded);

                    RealClient.AutocrossObjectsAdded--;

                    // Adding also wraps: objH 250 plus 8 gives 2.
                    RealClient.objH = (byte)(RealClient.objH + RealClient.AutocrossMultiplier);

                    axm = new IS_AXM();
                    axm.PMOAction = ActionFlags.PMO_ADD_OBJECTS;
                    axm.Info.Add(new ObjectInfo { X = RealClient.objX, Y = RealClient.objY, Zchar = RealClient.objZ, Heading = RealClient.objH, Index = RealClient.objIndex, Flags = RealClient.objFlag });
                    insim.Send(axm);
                    RealClient.ObjectArrayX.Add(RealClient.objX);
                    RealClient.ObjectArrayY.Add(RealClient.objY);
                    RealClient.ObjectArrayZ.Add(RealClient.objZ);
                    RealClient.ObjectArrayH.Add(RealClient.objH);
                    RealClient.ObjectArrayIndex.Add(RealClient.objIndex);
                    RealClient.ObjectArrayFlag.Add(RealClient.objFlag);

                    RealClient.AutocrossObjectsAdded++;
                    break;
                case 150: // Add
                    // Add is allowed while fewer than AutocrossObjectsMax single objects are
                    // recorded. LogObject mode 1 steps the position by the aligner and sends the
                    // new object.
                    if (RealClient.AutocrossObjectsAdded < AutocrossObjectsMax)
                    {
                        LogObject(1, RealClient.objX, RealClient.objY, RealClient.objZ, RealClient.objH, RealClient.objIndex, RealClient.objFlag, RealClient.UniqueID);
                    }
                    else
                    {
                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Error. You can't add more Objects. Maximum reached (^3" + AutocrossObjectsMax + "^7)." });
                    }
                    break;
                case 151: // Del
                    // Del undoes the last single object through LogObject mode 0. It is refused at
                    // zero, where the only list entry is the one added when the editor first
                    // opened.
                    if (RealClient.AutocrossObjectsAdded > 0)
                    {
                        LogObject(0, RealClient.objX, RealClient.objY, RealClient.objZ, RealClient.objH, RealClient.objIndex, RealClient.objFlag, RealClient.UniqueID);
                    }
                    else
                    {
                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Error. You can't Delete any Objects because you haven't Added any yet." });
                    }
                    break;
                default: // CLICKID IS IGNORED 
                    break;
            }
            // Ids 11–32 are list picks whose meaning depends on the open tab, so they are handled
            // after the switch, which ignores them. The patterns tab only redraws. The other tabs
            // set objIndex, objFlag or objFlagnr first and then redraw the list with the pick
            // highlighted.
            if (clickid > 10 && clickid < 33) //Object Category (Need to refresh)
            {
                #region Autocross Editor Refresh Needer
                // AutocrossMenu, set by the last tab click, decides how ids 11–32 are read.
                switch (RealClient.AutocrossMenu)
                {
                    case 0: // Patterns
                        // Pattern picks take effect inside AutocrossEditorUpdate, which sets
                        // Pattern for ids 11–14.
                        AutocrossEditorUpdate(ucid, clickid);
                        break;
                    case 1: // Chalk
                        // Chalk picks 11–20 map to object indexes 4–13. The colour dots 21–24 set
                        // objFlag 0–3, matching the four dots drawn by AutocrossEditorUpdate case
                        // 1.
                        switch (clickid)
                        {
                            case 11: // Chalk Line
                                RealClient.objIndex = 4;
                                break;
                            case 12: // Chalk Line2
                                RealClient.objIndex = 5;
                                break;
                            case 13: // Chalk Ahead
                                RealClient.objIndex = 6;
                                break;
                            case 14: // Chalk Ahead2
                                RealClient.objIndex = 7;
                                break;
                            case 15: // Chalk Left
                                RealClient.objIndex = 8;
                                break;
                            case 16: // Chalk Left2
                                RealClient.objIndex = 9;
                                break;
                            case 17: // Chalk Left 3
                                RealClient.objIndex = 10;
                                break;
                            case 18:// Chalk Right
                                RealClient.objIndex = 11;
                                break;
                            case 19:// Chalk right 2
                                RealClient.objIndex = 12;
                                break;
                            case 20:// Chalk right 3
                                RealClient.objIndex = 13;
                                break;

                            case 21: //FLAGS
                                RealClient.objFlag = 0;
                                break;
                            case 22:
                                RealClient.objFlag = 1;
                                break;
                            case 23:
                                RealClient.objFlag = 2;
                                break;
                            case 24:
                                RealClient.objFlag = 3;
                                break;
                        }
                        // Width and length are read from ObjWL after every chalk click, flag
                        // clicks included, so they always match the current objIndex. Chalk Line
                        // (4) gives W 15 and L 133.
                        RealClient.ObjectW = GetObjWidth(RealClient.objIndex);
                        RealClient.ObjectL = GetObjLength(RealClient.objIndex);
                        AutocrossEditorUpdate(ucid, clickid);
                        break;
                    case 2: // Cones
                        // Cone picks 11–21 map to indexes 20–30, and 22–25 map to the pointer
                        // cones 40–43. This is the same order as the cone list drawn for ids
                        // 11–25.
                        switch (clickid)
                        {
                            case 11: // Cone Red
                                RealClient.objIndex = 20;
                                break;
                            case 12: // Cone Red2
                                RealClient.objIndex = 21;
                                break;
                            case 13: // Cone Red 3
                                RealClient.objIndex = 22;
                                break;
                            case 14: // Cone Blue
                                RealClient.objIndex = 23;
                                break;
                            case 15: // Cone Blue 2
                                RealClient.objIndex = 24;
                                break;
                            case 16: // Cone Green
                                RealClient.objIndex = 25;
                                break;
                            case 17: // Cone Green2
                                RealClient.objIndex = 26;
                                break;
                            case 18: // Cone Orange
                                RealClient.objIndex = 27;
                                break;
                            case 19: // Cone White
                                RealClient.objIndex = 28;
                                break;
                            case 20: // Cone Yellow
                                RealClient.objIndex = 29;
                                break;
                            case 21: // Cone Yellow 2
                                RealClient.objIndex = 30;
                                break;
                            case 22: // Cone Red Ptr
                                RealClient.objIndex = 40;
                                break;
                            case 23: // Cone Blue Ptr
                                RealClient.objIndex = 41;
                                break;
                            case 24: // Cone Green Ptr
                                RealClient.objIndex = 42;
                                break;
                            case 25: // Cone Yellow Ptr
                                RealClient.objIndex = 43;
                                break;
                        }
                        RealClient.ObjectW = GetObjWidth(RealClient.objIndex);
                        RealClient.ObjectL = GetObjLength(RealClient.objIndex);
                        AutocrossEditorUpdate(ucid, clickid);
                        break;
                    case 3: // Tyres
                        // Tyre picks 11–18 map to indexes 48–55. Ids 19–24 set objFlag 0–5 from
                        // the six colour dots drawn from id 19.
                        switch (clickid)
                        {
                            case 11: // Tyre Singe
                                RealClient.objIndex = 48;
                                break;
                            case 12: // Tyre Stack2
                                RealClient.objIndex = 49;
                                break;
                            case 13: // Tyre Stack3
                                RealClient.objIndex = 50;
                                break;
                            case 14: // Tyre Stack4
                                RealClient.objIndex = 51;
                                break;
                            case 15: // Tyre Single Big
                                RealClient.objIndex = 52;
                                break;
                            case 16: // Tyre Stack2 Big
                                RealClient.objIndex = 53;
                                break;
                            case 17: // Tyre Stack3 Big
                                RealClient.objIndex = 54;
                                break;
                            case 18: // Tyre Stack4 Big
                                RealClient.objIndex = 55;
                                break;
                            case 19: //FLAGS
                                RealClient.objFlag = 0;
                                break;
                            case 20:
                                RealClient.objFlag = 1;
                                break;
                            case 21:
                                RealClient.objFlag = 2;
                                break;
                            case 22:
                                RealClient.objFlag = 3;
                                break;
                            case 23:
                                RealClient.objFlag = 4;
                                break;
                            case 24:
                                RealClient.objFlag = 5;
                                break;
                        }
                        RealClient.ObjectW = GetObjWidth(RealClient.objIndex);
                        RealClient.ObjectL = GetObjLength(RealClient.objIndex);
                        AutocrossEditorUpdate(ucid, clickid);
                        break;
                    case 4: // Markers
                        // Marker picks 11–24 map to indexes 64–77, and 25–32 map to the distance
                        // markers 84–91. This follows the 22-item list drawn from id 11.
                        switch (clickid)
                        {
                            case 11: // Marker Curve L
                                RealClient.objIndex = 64;
                                break;
                            case 12: // Marker Curve R 
                                RealClient.objIndex = 65;
                                break;
                            case 13: // Marker 
                                RealClient.objIndex = 66;
                                break;
                            case 14: // Marker R
                                RealClient.objIndex = 67;
                                break;
                            case 15: // Marker Hard L
                                RealClient.objIndex = 68;
                                break;
                            case 16: // Marker Hard R
                                RealClient.objIndex = 69;
                                break;
                            case 17: // Marker L R
                                RealClient.objIndex = 70;
                                break;
                            case 18: // Marker R L 
                                RealClient.objIndex = 71;
                                break;
                            case 19: // Marker S L
                                RealClient.objIndex = 72;
                                break;
                            case 20: // Marker S R
                                RealClient.objIndex = 73;
                                break;
                            case 21: // Marker S2 L 
                                RealClient.objIndex = 74;
                                break;
                            case 22: // Marker S2 R
                                RealClient.objIndex = 75;
                                break;
                            case 23: // Marker U L
                                RealClient.objIndex = 76;
                                break;
                            case 24: // Marker U R
                                RealClient.objIndex = 77;
                                break;
                            case 25: // Marker 25
                                RealClient.objIndex = 84;
                                break;
                            case 26: // Marker 50
                                RealClient.objIndex = 85;
                                break;
                            case 27: // Marker 75
                                RealClient.objIndex = 86;
                                break;
                            case 28: // Marker 100
                                RealClient.objIndex = 87;
                                break;
                            case 29: // Marker 125
                                RealClient.objIndex = 88;
                                break;
                            case 30: // Marker 150
                                RealClient.objIndex = 89;
                                break;
                            case 31: // Marker 200
                                RealClient.objIndex = 90;
                                break;
                            case 32: // Marker 250
                                RealClient.objIndex = 91;
                                break;
                        }
                        RealClient.ObjectW = GetObjWidth(RealClient.objIndex);
                        RealClient.ObjectL = GetObjLength(RealClient.objIndex);
                        AutocrossEditorUpdate(ucid, clickid);
                        break;
                    case 5: // Objects
                        // Object picks skip the gaps between groups in the table: 11–13 map to
                        // 96–98, 14–16 to 104–106, and so on up to id 32 for index 169. This
                        // follows the 22-item list drawn from id 11.
                        switch (clickid)
                        {
                            case 11: // Armco Long 
                                RealClient.objIndex = 96;
                                break;
                            case 12: // Armco Medium
                                RealClient.objIndex = 97;
                                break;
                            case 13: // Armco Short
                                RealClient.objIndex = 98;
                                break;
                            case 14: // Barrier Long
                                RealClient.objIndex = 104;
                                break;
                            case 15: // Barrier Red
                                RealClient.objIndex = 105;
                                break;
                            case 16: // Barrier White 
                                RealClient.objIndex = 106;
                                break;
                            case 17: // Banner 1
                                RealClient.objIndex = 112;
                                break;
                            case 18: // Banner 2
                                RealClient.objIndex = 113;
                                break;
                            case 19: // Ramp 1
                                RealClient.objIndex = 120;
                                break;
                            case 20: // Ramp 2 
                                RealClient.objIndex = 121;
                                break;
                            case 21: // Speed Bump 10m
                                RealClient.objIndex = 128;
                                break;
                            case 22: // Sped Bump 6m 
                                RealClient.objIndex = 129;
                                break;
                            case 23: // Post Green
                                RealClient.objIndex = 136;
                                break;
                            case 24: // Post Orange 
                                RealClient.objIndex = 137;
                                break;
                            case 25: // Post Red 
                                RealClient.objIndex = 138;
                                break;
                            case 26: // Post White 
                                RealClient.objIndex = 139;
                                break;
                            case 27: // Bale
                                RealClient.objIndex = 144;
                                break;
                            case 28: // Railing 
                                RealClient.objIndex = 148;
                                break;
                            case 29: // Sign Keep Left
                                RealClient.objIndex = 160;
                                break;
                            case 30: // Sign Keep Right
                                RealClient.objIndex = 161;
                                break;
                            case 31: // Sign 80 Speed
                                RealClient.objIndex = 168;
                                break;
                            case 32: // Sign 50 Speed
                                RealClient.objIndex = 169;
                                break;
                        }
                        RealClient.ObjectW = GetObjWidth(RealClient.objIndex);
                        RealClient.ObjectL = GetObjLength(RealClient.objIndex);
                        AutocrossEditorUpdate(ucid, clickid);
                        break;
                    case 6: // Marshall
                        // Marshall-tab picks record the chosen kind in objFlagnr, numbered 1–10 in
                        // the order of the list drawn for ids 11–20. The first five kinds use
                        // objIndex 255 and the rest use 0. LogObject reads objFlagnr to build the
                        // flag byte, and the width buttons 22–26 below store a value that depends
                        // on it.
                        switch (clickid)
                        {
                            case 11:
                                RealClient.objIndex = 255;
                                RealClient.objFlagnr = 1;
                                break;
                            case 12: // Marshall Object
                                RealClient.objIndex = 255;
                                RealClient.objFlagnr = 2;
                                RealClient.objFlag = 0;
                                break;
                            case 13: // Route Checker (Server)
                                RealClient.objIndex = 255;
                                RealClient.objFlagnr = 3;
                                RealClient.objFlag = 0;
                                break;
                            case 14: // Point Left
                                RealClient.objIndex = 255;
                                RealClient.objFlagnr = 4;
                                RealClient.objFlag = 0;
                                break;
                            case 15: // PointRight
                                RealClient.objIndex = 255;
                                RealClient.objFlagnr = 5;
                                RealClient.objFlag = 0;
                                break;
                            case 16: // Start Position
                                RealClient.objFlagnr = 6;
                                RealClient.objIndex = 0;
                                break;
                            case 17: // Finish 
                                RealClient.objFlagnr = 7;
                                RealClient.objIndex = 0;
                                break;
                            case 18: // CP 1 (Finish)
                                RealClient.objFlagnr = 8;
                                RealClient.objIndex = 0;
                                break;
                            case 19: // CP2
                                RealClient.objFlagnr = 9;
                                RealClient.objIndex = 0;
                                break;
                            case 20: // CP3
                                RealClient.objFlagnr = 10;
                                RealClient.objIndex = 0;
                                break;

                            case 21: // Dummy button
                                break;
                            case 22: // FLAGS!
                                // The five width buttons 22–26 give each kind its own value. Kinds
                                // 2 and 7 get 8, 20, 32, 40, 60; kinds 3 and 8 get 9, 21, 29, 41,
                                // 61; kinds 4 and 9 get 10, 22, 30, 42, 62; kinds 5 and 10 get 11,
                                // 19, 31, 43, 59. Kinds 1 and 6 have no case and keep objFlag as
                                // it was. The message prints the stored value.
                                switch (RealClient.objFlagnr)
                                {
                                    case 2: //From 10m
                                        RealClient.objFlag = 8;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Invisible Marshall Radius set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                    case 3:
                                        RealClient.objFlag = 9;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Standing Marshall Radius set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                    case 4:
                                        RealClient.objFlag = 10;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Left Marshall Radius set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                    case 5:
                                        RealClient.objFlag = 11;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Right Marshall Radius set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                    case 7: //From 10m
                                        RealClient.objFlag = 8;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Checkpoint Width set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                    case 8: //From 10m
                                        RealClient.objFlag = 9;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Checkpoint Width set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                    case 9: //From 10m
                                        RealClient.objFlag = 10;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Checkpoint Width set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                    case 10: //From 10m
                                        RealClient.objFlag = 11;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Checkpoint Width set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                }
                                break;
                            // Second width button, from the same table. For example, kind 4 stores
                            // 22, and LogObject later ORs 0x6 and 0x80 into it, giving 22 | 6 |
                            // 128 = 150.
                            case 23:
                                switch (RealClient.objFlagnr)
                                {
                                    case 2:
                                        RealClient.objFlag = 20;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Invisible Marshall Radius set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                    case 3:
                                        RealClient.objFlag = 21;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Standing Marshall Radius set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                    case 4:
                                        RealClient.objFlag = 22;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Left Marshall Radius set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                    case 5:
                                        RealClient.objFlag = 19;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Right Marshall Radius set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                    case 7:
                                        RealClient.objFlag = 20;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Checkpoint Width set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                    case 8:
                                        RealClient.objFlag = 21;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Checkpoint Width set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                    case 9:
                                        RealClient.objFlag = 22;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Checkpoint Width set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                    case 10:
                                        RealClient.objFlag = 19;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Checkpoint Width set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                }
                                break;
                            // Third width button. For kind 2, 32 | 0x4 | 0x80 in LogObject gives
                            // 164.
                            case 24:
                                switch (RealClient.objFlagnr)
                                {
                                    case 2:
                                        RealClient.objFlag = 32;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Invisible Marshall Radius set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                    case 3:
                                        RealClient.objFlag = 29;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Standing Marshall Radius set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                    case 4:
                                        RealClient.objFlag = 30;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Left Marshall Radius set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                    case 5:
                                        RealClient.objFlag = 31;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Right Marshall Radius set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                    case 7:
                                        RealClient.objFlag = 32;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Checkpoint Width set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                    case 8:
                                        RealClient.objFlag = 29;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Checkpoint Width set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                    case 9:
                                        RealClient.objFlag = 30;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Checkpoint Width set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                    case 10:
                                        RealClient.objFlag = 31;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Checkpoint Width set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                }
                                break;
                            // Fourth width button. Kind 10 stores 43, and 43 | 0x7 | 0x80 gives
                            // 175 in LogObject.
                            case 25:
                                switch (RealClient.objFlagnr)
                                {
                                    case 2:
                                        RealClient.objFlag = 40;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Invisible Marshall Radius set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                    case 3:
                                        RealClient.objFlag = 41;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Standing Marshall Radius set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                    case 4:
                                        RealClient.objFlag = 42;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Left Marshall Radius set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                    case 5:
                                        RealClient.objFlag = 43;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Right Marshall Radius set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                    case 7:
                                        RealClient.objFlag = 40;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Checkpoint Width set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                    case 8:
                                        RealClient.objFlag = 41;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Checkpoint Width set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                    case 9:
                                        RealClient.objFlag = 42;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Checkpoint Width set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                    case 10:
                                        RealClient.objFlag = 43;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Checkpoint Width set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                }
                                break;
                            // Fifth width button. Kind 3 stores 61, and 61 | 0x5 | 0x80 gives 189.
                            case 26:
                                switch (RealClient.objFlagnr)
                                {
                                    case 2:
                                        RealClient.objFlag = 60;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Invisible Marshall Radius set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                    case 3:
                                        RealClient.objFlag = 61;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Standing Marshall Radius set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                    case 4:
                                        RealClient.objFlag = 62;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Left Marshall Radius set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                    case 5:
                                        RealClient.objFlag = 59;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Right Marshall Radius set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                    case 7:
                                        RealClient.objFlag = 60;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Checkpoint Width set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                    case 8:
                                        RealClient.objFlag = 61;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Checkpoint Width set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                    case 9:
                                        RealClient.objFlag = 62;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Checkpoint Width set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                    case 10:
                                        RealClient.objFlag = 59;
                                        insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Checkpoint Width set to ^3" + RealClient.objFlag + " ^7Meters" });
                                        break;
                                }
                                break;
                        }
                        // Redraws the marshall tab with clickid, which highlights the list item
                        // for ids 11–20 or the width button for ids 22–26.
                        AutocrossEditorUpdate(ucid, clickid);
                        break;
                }
                #endregion
            }
            }
        }
        public void AutocrossClicks2(byte ucid, byte clickid) //THIRD BOX IS ACTION SEQUENCE FOR SECOND BOX
        {
            clsConnection RealClient = Connections[GetUcid(ucid)];
        }
        #endregion
        #region Autocross Button Typing
        /// <summary>
        /// Applies typed text to the setting behind the type-in button. It switches on the ClickID
        /// that BttButton stored, which equals clickid, and parses BttText. A parse failure or
        /// out-of-range number throws to BttButton's catch and leaves the setting unchanged. A
        /// second switch then handles the pattern fields according to Pattern and redraws the
        /// patterns menu.
        /// </summary>
        public void AutocrossBttClicks(byte ucid, byte clickid)
        {
            clsConnection RealClient = Connections[GetUcid(ucid)];

            switch (RealClient.ClickID) // XYZH Vision
            {
                case 110: // Multiplier
                    // A typed value above 64 becomes the multiplier, and the row is redrawn
                    // through id 128, which keeps it. A value of 64 or less removes the wide
                    // button and falls back to the x8 preset through id 123, so typing 20 gives
                    // x8.
                    int grab = int.Parse(RealClient.BttText);
                    if (grab > 64)
                    {
                        RealClient.AutocrossMultiplier = (short)(grab);
                        AutocrossClicks(RealClient.UniqueID, 128);
                    }
                    else
                    {
                        insim.Send(new IS_BFN
                        {
                            ReqI = 255,
                            UCID = RealClient.UniqueID,
                            ClickID = 127,
                        });
                        AutocrossClicks(RealClient.UniqueID, 123);
                    }
                    break;
                case 146: // Width
                    // This overrides the width step until the next list pick. The field is a
                    // short, so negative numbers are accepted and reverse the WL/WR step.
                    RealClient.ObjectW = short.Parse(RealClient.BttText);
                    break;
                case 147: // Length
                    RealClient.ObjectL = short.Parse(RealClient.BttText);
                    break;
                case 148: // Indexer
                    // objZindexer and objHindexer are added on every regular Add in LogObject. The
                    // heading value is a byte, so only 0–255 parse.
                    RealClient.objZindexer = short.Parse(RealClient.BttText);
                    break;
                case 149: // Heading
                    RealClient.objHindexer = byte.Parse(RealClient.BttText);
                    break;
            }
            // This runs for every typed button, not only the pattern fields. While Pattern is 1 to
            // 5, the patterns menu is redrawn with that pattern's id, and ids 31–33 are read as
            // that pattern's fields.
            switch (RealClient.Pattern) // Patterns Notes
            {
                case 1:
                    switch (RealClient.ClickID)
                    {
                        case 31:
                            // Indexer is the spacing between line objects in layout units, and the
                            // redraw below shows the new value on the field labels.
                            RealClient.Indexer = short.Parse(RealClient.BttText);
                            break;
                        case 32:
                            // PatternObjectsToAdd is the line length in objects, limited to 255 by
                            // byte.Parse.
                            RealClient.PatternObjectsToAdd = byte.Parse(RealClient.BttText);
                            break;
                    }
                    // The redraw uses the Line - Width id so that entry stays highlighted and its
                    // fields show the new values.
                    AutocrossEditorUpdate(RealClient.UniqueID, 11);
                    break;
                case 2:
                    switch (RealClient.ClickID)
                    {
                        case 31:
                            RealClient.Indexer = short.Parse(RealClient.BttText);
                            break;
                        case 32:
                            RealClient.PatternObjectsToAdd = byte.Parse(RealClient.BttText);
                            break;
                    }
                    AutocrossEditorUpdate(RealClient.UniqueID, 12);
                    break;
                case 3:
                    switch (RealClient.ClickID)
                    {
                        case 31:
                            RealClient.Indexer = short.Parse(RealClient.BttText);
                            // For squares the Indexer is both the step along each side and the
                            // offset of the first object from the start point, as traced in
                            // AutocrossPatterns.
                            insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^8Indexer: ^1" + RealClient.Indexer });

                            break;
                        case 32:
                            // SquareSide is the number of objects per side. The Add check and the
                            // menu both count SquareSide * 4 objects.
                            RealClient.SquareSide = byte.Parse(RealClient.BttText);
                            insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^8SideIndex: ^2" + RealClient.SquareSide });
                            
                            break;
                    }
                    // The redraw goes through id 13, which recomputes the Objects line from
                    // SquareSide.
                    AutocrossEditorUpdate(RealClient.UniqueID, 13);
                    break;
                case 4:
                    switch (RealClient.ClickID)
                    {
                        case 31:
                            // A typed 0 is ignored, so typing never makes 360 / CircleEdgeSpace
                            // divide by zero. Typing 7 gives 51 objects (360 / 7 rounded down).
                            byte space = byte.Parse(RealClient.BttText);
                            if (space > 0) RealClient.CircleEdgeSpace = space;
                            insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^8EdgeSpacing: ^2" + RealClient.CircleEdgeSpace });
                            break;
                        case 32:
                            // CircleRadius is in X/Y layout units, so 160 makes a ring about 10 m
                            // from the centre at 16 per metre.
                            RealClient.CircleRadius = short.Parse(RealClient.BttText);
                            insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^8Radius: ^3" + RealClient.CircleRadius });
                            break;
                        case 33:
                            // CircleHeight is copied into every circle object's Z.
                            RealClient.CircleHeight = byte.Parse(RealClient.BttText);
                            insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^8Height: ^4" + RealClient.CircleHeight });
                            break;
                    }
                    // The redraw goes through id 14, so the Objects line reflects a new spacing.
                    AutocrossEditorUpdate(RealClient.UniqueID, 14);
                    break;
                case 5:
                    switch (RealClient.ClickID)
                    {
                        case 31:
                            RealClient.PatternObjectsToAdd = byte.Parse(RealClient.BttText);
                            break;
                    }
                    AutocrossEditorUpdate(RealClient.UniqueID, 15);
                    break;
            }
        }
        #endregion
        /// <summary>
        /// Draws the right-hand list for the open tab (AutocrossMenu), highlighting the button
        /// whose id equals clickid, and removes buttons left over from the previous view. Each case
        /// first copies newID to oldID, records in newID the id after the last button it drew, and
        /// then deletes every id from newID to oldID. For example, after the marker list (ids
        /// 11–32) newID is 33; switching to chalk draws 11–24, sets newID to 25 and deletes 25 to
        /// 33.
        /// </summary>
        private void AutocrossEditorUpdate(byte ucid, byte clickid)
        {
            clsConnection RealClient = Connections[GetUcid(ucid)];

            switch (RealClient.AutocrossMenu)
            {
                #region MAIN 0 CASE
                case 0:
                    // oldID keeps the first free id of the previous view, so the clear loop knows
                    // how far to delete.
                    RealClient.oldID = RealClient.newID;

                    if (clickid < 40) // Press in a button to activate this
                    {
                        #region Patterns & Shape Builder
                        string[] SideBar = new[]
                        {
                            "Line - Width", 
                            "Line - Length", 
                            "^S¡õ Square ¡õ",
                            "^S¡ð Circle ¡ð"
                        };
                        // Draws the four pattern entries at ids 11–14 (left 175) and their help
                        // buttons at ids 15–18 (left 170) in one loop of eight passes. The help
                        // buttons reuse tops 7 to 22 so each sits beside its entry. Clicking
                        // either kind highlights it, and newID ends at 19.
                        char Colors = '0';
                        byte grabi = 0; //array grabber
                        byte grabj = 11; //new ID
                        byte grabk = 7; //top button
                        for (; grabi < (SideBar.Length * 2); grabi++, grabj++, grabk = (byte)(grabk + 5)) // scroll through our options
                        {
                            // Colors is the digit after the caret: 7 for the button whose id was
                            // clicked and 0 for the rest.
                            if (clickid == grabj)
                            {
                                Colors = '7'; //Make selected Item White
                            }
                            else
                            {
                                Colors = '0'; //Greys Others
                            }
                            if (grabi < SideBar.Length)
                            {
                                insim.Send(new IS_BTN
                                {
                                    ReqI = 255,
                                    UCID = RealClient.UniqueID,
                                    ClickID = grabj,
                                    BStyle = CLICK | LIGHT,
                                    T = grabk,
                                    L = 175,
                                    W = 25,
                                    H = 5,
                                    Text = "^" + Colors + SideBar[grabi]
                                });
                            }
                             else if (grabi >= SideBar.Length  && grabi < SideBar.Length*2)
                            {
                                // grabk has already advanced to 27 when the fifth pass starts, so
                                // it is reset to put the first help button beside the first entry.
                                if (grabi == SideBar.Length)
                                    grabk = 7;
                                insim.Send(new IS_BTN
                                {
                                    ReqI = 255,
                                    UCID = RealClient.UniqueID,
                                    ClickID = grabj,
                                    BStyle = CLICK | LIGHT,
                                    T = grabk,
                                    L = 170,
                                    W = 4,
                                    H = 5,
                                    Text = "^" + Colors + "?"
                                });
                            }
                            // newID is set on each pass, so after the loop it is 19.
                            RealClient.newID = (byte)(grabj + 1);
                        }
                        // Leftovers from the previous view are deleted before the pattern fields
                        // are drawn. Switching from the circle's fields (31–34 and 41–42) clears
                        // them, and the line fields then redraw 31, 32, 41 and 42.
                        for (byte i = RealClient.newID; i <= RealClient.oldID; i++) // clear actual values
                        {
                            insim.Send(new IS_BFN
                            {
                                ReqI = 255,
                                UCID = RealClient.UniqueID,
                                ClickID = i,
                            });
                        }
                        switch (clickid) // Actual Patterns determined here
                        {
                            #region Line Menu
                            case 11: // Line - Width
                                // Choosing a line, square or circle sets Pattern, which the Add
                                // button (41) and the typed fields use. The fields start at id 31
                                // on row 49, below the pattern list.
                                RealClient.Pattern = 1;
                                SideBar = new[]
                                {
                                    "Indexer: " + RealClient.Indexer,
                                    "Objects: " + RealClient.PatternObjectsToAdd
                                };
                                grabi = 0; //array grabber
                                grabj = 31; //new ID
                                grabk = 49; //top button
                                for (; grabi < SideBar.Length; grabi++, grabj++, grabk = (byte)(grabk + 5)) // scroll through our options
                                {
                                    insim.Send(new IS_BTN
                                    {
                                        ReqI = 255,
                                        UCID = RealClient.UniqueID,
                                        ClickID = grabj,
                                        TypeIn = 10,
                                        Caption = "Number between 0 and 1000",
                                        BStyle = CLICK | LIGHT,
                                        T = grabk,
                                        L = 175,
                                        W = 25,
                                        H = 5,
                                        Text = "^0" + SideBar[grabi]
                                    });
                                    // Add (41) and Del (42) are resent on every pass, and a resend
                                    // with the same id replaces the button, so the last pass
                                    // decides their row: one row below the last field. For the two
                                    // line fields at 49 and 54, Add and Del end at 59.
                                    if (grabi + 1 == SideBar.Length)
                                        grabk = (byte)(grabk + 5);
                                    insim.Send(new IS_BTN
                                    {
                                        ReqI = 255,
                                        UCID = RealClient.UniqueID,
                                        ClickID = 41,
                                        BStyle = CLICK | LIGHT,
                                        T = grabk,
                                        L = 175,
                                        W = 13,
                                        H = 5,
                                        Text = "^0Add"
                                    });
                                    insim.Send(new IS_BTN
                                    {
                                        ReqI = 255,
                                        UCID = RealClient.UniqueID,
                                        ClickID = 42,
                                        BStyle = CLICK | LIGHT,
                                        T = grabk,
                                        L = 188,
                                        W = 12,
                                        H = 5,
                                        Text = "^0Del"
                                    });
                                    RealClient.newID = 43; // to keep add / del always at 41 / 42
                                }
                                break;
                            case 12: // Line - Length
                                // These are the same fields as the width line; only Pattern
                                // differs, which changes the step direction in AutocrossPatterns.
                                RealClient.Pattern = 2;
                                SideBar = new[]
                                {
                                    "Indexer: " + RealClient.Indexer,
                                    "Objects: " + RealClient.PatternObjectsToAdd
                                };
                                grabi = 0; //array grabber
                                grabj = 31; //new ID
                                grabk = 49; //top button
                                for (; grabi < SideBar.Length; grabi++, grabj++, grabk = (byte)(grabk + 5)) // scroll through our options
                                {
                                    insim.Send(new IS_BTN
                                    {
                                        ReqI = 255,
                                        UCID = RealClient.UniqueID,
                                        ClickID = grabj,
                                        TypeIn = 10,
                                        Caption = "Number between 0 and 1000",
                                        BStyle = CLICK | LIGHT,
                                        T = grabk,
                                        L = 175,
                                        W = 25,
                                        H = 5,
                                        Text = "^0" + SideBar[grabi]
                                    });
                                    if (grabi + 1 == SideBar.Length)
                                        grabk = (byte)(grabk + 5);
                                    insim.Send(new IS_BTN
                                    {
                                        ReqI = 255,
                                        UCID = RealClient.UniqueID,
                                        ClickID = 41,
                                        BStyle = CLICK | LIGHT,
                                        T = grabk,
                                        L = 175,
                                        W = 13,
                                        H = 5,
                                        Text = "^0Add"
                                    });
                                    insim.Send(new IS_BTN
                                    {
                                        ReqI = 255,
                                        UCID = RealClient.UniqueID,
                                        ClickID = 42,
                                        BStyle = CLICK | LIGHT,
                                        T = grabk,
                                        L = 188,
                                        W = 12,
                                        H = 5,
                                        Text = "^0Del"
                                    });
                                    RealClient.newID = 43; // to keep add / del always at 41 / 42
                                }
                                break;
                            case 13: // Square
                                // The Objects line shows SquareSide * 4, so 5 per side shows 20.
                                RealClient.Pattern = 3;
                                SideBar = new[]
                                {
                                    "Indexer: " + RealClient.Indexer,
                                    "SideIndex: " + RealClient.SquareSide,
                                    "Objects: " + (RealClient.SquareSide*4)
                                };
                                grabi = 0; //array grabber
                                grabj = 31; //new ID
                                grabk = 49; //top button
                                for (; grabi < SideBar.Length; grabi++, grabj++, grabk = (byte)(grabk + 5)) // scroll through our options
                                {
                                    insim.Send(new IS_BTN
                                    {
                                        ReqI = 255,
                                        UCID = RealClient.UniqueID,
                                        ClickID = grabj,
                                        TypeIn = 10,
                                        Caption = "Number between 0 and 1000",
                                        BStyle = CLICK | LIGHT,
                                        T = grabk,
                                        L = 175,
                                        W = 25,
                                        H = 5,
                                        Text = "^0" + SideBar[grabi]
                                    });
                                    if (grabi + 1 == SideBar.Length)
                                        grabk = (byte)(grabk + 5);
                                    insim.Send(new IS_BTN
                                    {
                                        ReqI = 255,
                                        UCID = RealClient.UniqueID,
                                        ClickID = 41,
                                        BStyle = CLICK | LIGHT,
                                        T = grabk,
                                        L = 175,
                                        W = 13,
                                        H = 5,
                                        Text = "^0Add"
                                    });
                                    insim.Send(new IS_BTN
                                    {
                                        ReqI = 255,
                                        UCID = RealClient.UniqueID,
                                        ClickID = 42,
                                        BStyle = CLICK | LIGHT,
                                        T = grabk,
                                        L = 188,
                                        W = 12,
                                        H = 5,
                                        Text = "^0Del"
                                    });
                                    RealClient.newID = 43; // to keep add / del always at 41 / 42
                                }
                                break;
                            case 14: // Circle
                                // The circle shows four lines at ids 31–34, and Add and Del land
                                // on row 69. The last line shows 360 / CircleEdgeSpace, so spacing
                                // 30 shows 12 objects.
                                RealClient.Pattern = 4;
                                SideBar = new[]
                                {
                                    "CircleEdgeSpacing: " + RealClient.CircleEdgeSpace,
                                    "CircleRadius: " + RealClient.CircleRadius,
                                    "CircleHeigth: " + RealClient.CircleHeight,
                                    "Objects: " + (360/RealClient.CircleEdgeSpace)
                                };
                                grabi = 0; //array grabber
                                grabj = 31; //new ID
                                grabk = 49; //top button
                                for (; grabi < SideBar.Length; grabi++, grabj++, grabk = (byte)(grabk + 5)) // scroll through our options
                                {
                                    insim.Send(new IS_BTN
                                    {
                                        ReqI = 255,
                                        UCID = RealClient.UniqueID,
                                        ClickID = grabj,
                                        TypeIn = 10,
                                        Caption = "Number between 0 and 1000",
                                        BStyle = CLICK | LIGHT,
                                        T = grabk,
                                        L = 175,
                                        W = 25,
                                        H = 5,
                                        Text = "^0" + SideBar[grabi]
                                    });
                                    if (grabi + 1 == SideBar.Length)
                                        grabk = (byte)(grabk + 5);
                                    insim.Send(new IS_BTN
                                    {
                                        ReqI = 255,
                                        UCID = RealClient.UniqueID,
                                        ClickID = 41,
                                        BStyle = CLICK | LIGHT,
                                        T = grabk,
                                        L = 175,
                                        W = 13,
                                        H = 5,
                                        Text = "^0Add"
                                    });
                                    insim.Send(new IS_BTN
                                    {
                                        ReqI = 255,
                                        UCID = RealClient.UniqueID,
                                        ClickID = 42,
                                        BStyle = CLICK | LIGHT,
                                        T = grabk,
                                        L = 188,
                                        W = 12,
                                        H = 5,
                                        Text = "^0Del"
                                    });
                                    RealClient.newID = 43; // to keep add / del always at 41 / 42
                                }
                                break;
                            #endregion

                            #region Patterns Main Menu
                            case 15: // Adds a row of objects?
                                // The help cases (15–18) draw a dark panel as id 31, then one
                                // left-aligned text line per sentence from id 32, 7 rows apart
                                // from top 10. The panel height 7 * lines + 4 covers them: three
                                // lines give height 25.
                                SideBar = new[]
                                {
                                    "Adds a row of objects in ^7Width.",
                                    "The ^7Indexer ^8defines which distance to increment with.",
                                    "^7Objects ^8show how many Objects ^8will be added."
                                };
                                insim.Send(new IS_BTN
                                {
                                    ReqI = 255,
                                    UCID = RealClient.UniqueID,
                                    ClickID = 31,
                                    BStyle = DARK,
                                    T = 7,
                                    L = 60,
                                    W = 109,
                                    H = (byte)((7 * SideBar.Length) +4), // 3 to 4 since we have inter sidebar
                                    Text = ""
                                });
                                grabi = 0; //array grabber
                                grabj = 32; //new ID
                                grabk = 10; //top button
                                byte grablight = 0; //variable value to highlight for $ values
                                for (; grabi < SideBar.Length; grabi++, grabj++, grabk = (byte)(grabk + 7), grablight = (byte)(grablight + 10)) // scroll through our options
                                {
                                    insim.Send(new IS_BTN
                                    {
                                        ReqI = 255,
                                        UCID = RealClient.UniqueID,
                                        ClickID = grabj,
                                        BStyle = LEFT,
                                        T = grabk,
                                        L = 62,
                                        W = 105,
                                        H = 6,
                                        Text = "^8" + SideBar[grabi]
                                    });
                                    // newID ends one past the last text line, so switching to
                                    // another help page or a pattern removes any longer content.
                                    RealClient.newID = (byte)(grabj + 1);
                                }
                                break;
                            case 16: // Adds a row of objects?
                                SideBar = new[]
                                {
                                    "Adds a row of objects in ^7Length.",
                                    "The ^7Indexer ^8defines which distance to increment with.",
                                    "^7Objects ^8show how many Objects ^8will be added."
                                };
                                insim.Send(new IS_BTN
                                {
                                    ReqI = 255,
                                    UCID = RealClient.UniqueID,
                                    ClickID = 31,
                                    BStyle = DARK,
                                    T = 7,
                                    L = 60,
                                    W = 109,
                                    H = (byte)((7 * SideBar.Length) + 4), // 3 to 4 since we have inter sidebar
                                    Text = ""
                                });
                                grabi = 0; //array grabber
                                grabj = 32; //new ID
                                grabk = 10; //top button
                                grablight = 0; //variable value to highlight for $ values
                                for (; grabi < SideBar.Length; grabi++, grabj++, grabk = (byte)(grabk + 7), grablight = (byte)(grablight + 10)) // scroll through our options
                                {
                                    insim.Send(new IS_BTN
                                    {
                                        ReqI = 255,
                                        UCID = RealClient.UniqueID,
                                        ClickID = grabj,
                                        BStyle = LEFT,
                                        T = grabk,
                                        L = 62,
                                        W = 105,
                                        H = 6,
                                        Text = "^8" + SideBar[grabi]
                                    });
                                    RealClient.newID = (byte)(grabj + 1);
                                }
                                break;
                            case 17: // Square help
                                SideBar = new[]
                                {
                                    "The ^7Indexer ^8sets the ^7Space ^8between Objects on the 4 ^7SquareSides^8.",
                                    "The ^7SideIndex ^8defines the amount of Objects per Square Side.",
                                    "^7Objects ^8show how many Objects ^8will be added ^8(formula: SideIndex * 4 = Total Objects)."
                                };
                                insim.Send(new IS_BTN
                                {
                                    ReqI = 255,
                                    UCID = RealClient.UniqueID,
                                    ClickID = 31,
                                    BStyle = DARK,
                                    T = 7,
                                    L = 60,
                                    W = 109,
                                    H = (byte)((7 * SideBar.Length) + 4), // 3 to 4 since we have inter sidebar
                                    Text = ""
                                });
                                grabi = 0; //array grabber
                                grabj = 32; //new ID
                                grabk = 10; //top button
                                grablight = 0; //variable value to highlight for $ values
                                for (; grabi < SideBar.Length; grabi++, grabj++, grabk = (byte)(grabk + 7), grablight = (byte)(grablight + 10)) // scroll through our options
                                {
                                    insim.Send(new IS_BTN
                                    {
                                        ReqI = 255,
                                        UCID = RealClient.UniqueID,
                                        ClickID = grabj,
                                        BStyle = LEFT,
                                        T = grabk,
                                        L = 62,
                                        W = 105,
                                        H = 6,
                                        Text = "^8" + SideBar[grabi]
                                    });
                                    RealClient.newID = (byte)(grabj + 1);
                                }
                                break;
                            case 18: // Circle help
                                // Circle help has four lines, so the panel is 32 high and newID
                                // ends at 36.
                                SideBar = new[]
                                {
                                    "The ^7EdgeSpacing ^8sets the ^7Space ^8between Objects on the ^7CircleEdge^8.",
                                    "The ^7CircleRadius ^8defines the ^7CircleDiameter^8 (CircleDiameter = CircleRadius * 2).",
                                    "The ^7CircleHeigth ^8sets the ^7Altitude ^8(Value: Number between 0 and 127).",
                                    "^7Objects ^8show how many Objects ^8will be added ^8(formula: 360 / EdgeSpacing)."
                                };
                                insim.Send(new IS_BTN
                                {
                                    ReqI = 255,
                                    UCID = RealClient.UniqueID,
                                    ClickID = 31,
                                    BStyle = DARK,
                                    T = 7,
                                    L = 60,
                                    W = 109,
                                    H = (byte)((7 * SideBar.Length) + 4), // 3 to 4 since we have inter sidebar
                                    Text = ""
                                });
                                grabi = 0; //array grabber
                                grabj = 32; //new ID
                                grabk = 10; //top button
                                grablight = 0; //variable value to highlight for $ values
                                for (; grabi < SideBar.Length; grabi++, grabj++, grabk = (byte)(grabk + 7), grablight = (byte)(grablight + 10)) // scroll through our options
                                {
                                    insim.Send(new IS_BTN
                                    {
                                        ReqI = 255,
                                        UCID = RealClient.UniqueID,
                                        ClickID = grabj,
                                        BStyle = LEFT,
                                        T = grabk,
                                        L = 62,
                                        W = 105,
                                        H = 6,
                                        Text = "^8" + SideBar[grabi]
                                    });
                                    RealClient.newID = (byte)(grabj + 1);
                                }
                                break;
                            #endregion
                        }
                        #endregion
                    }
                    break;
                    #endregion
                #region 1 Autocross
                case 1:
                    {
                    // The chalk list at ids 11–20 is redrawn only for clicks below 21, so a flag
                    // click redraws just the four dots. The dots at ids 21–24 are always drawn and
                    // set newID to 25.
                    RealClient.oldID = RealClient.newID;
                    string[] ObjectMenu;
                    int grabi;
                    byte grabj;
                    byte grabk;

                    if (clickid < 21)
                    {
                        #region Chalk
                        ObjectMenu = new[]
                        {
                            "Chalk Line",
                            "Chalk Line2",
                            "Chalk Ahead",
                            "Chalk Ahead2",
                            "Chalk Left",
                            "Chalk Left2",
                            "Chalk Left3",
                            "Chalk Right",
                            "Chalk Right2",
                            "Chalk Right3"
                        };
                        grabi = 0; //array grabber
                        grabj = 11; //new ID
                        grabk = 7; //top button

                        // The highlighted line is the one whose id equals clickid, so opening the
                        // tab with clickid 2 highlights none.
                        for (; grabi < ObjectMenu.Length; grabi++, grabj++, grabk = (byte)(grabk + 5)) // scroll through our options
                        {
                            if (clickid - grabj == 0)
                            {
                                insim.Send(new IS_BTN
                                {
                                    ReqI = 255,
                                    UCID = RealClient.UniqueID,
                                    ClickID = grabj,
                                    BStyle = CLICK | LIGHT,
                                    T = grabk,
                                    L = 175,
                                    W = 25,
                                    H = 5,
                                    Text = "^7" + ObjectMenu[grabi]
                                });
                            }
                            else
                            {
                                insim.Send(new IS_BTN
                                {
                                    ReqI = 255,
                                    UCID = RealClient.UniqueID,
                                    ClickID = grabj,
                                    BStyle = CLICK | LIGHT,
                                    T = grabk,
                                    L = 175,
                                    W = 25,
                                    H = 5,
                                    Text = "^0" + ObjectMenu[grabi]
                                });
                            }
                        }
                    }
                    #endregion
                    #region Flags
                    ObjectMenu = new[]
                    {
                        "^7•",
                        "^1•",
                        "^4•",
                        "^3•"
                    };
                    // The dots sit on row 57 from left 175, 6 units apart.
                    grabi = 0; //array grabber
                    grabj = 21; //new ID
                    byte grabl = 175; //left button

                    for (; grabi < ObjectMenu.Length; grabi++, grabj++, grabl = (byte)(grabl + 6)) // scroll through our options
                    {
                        // The dot matching objFlag is light and the others dark. AutocrossClicks
                        // sets objFlag just before this redraw, so the clicked dot lights up.
                        if (RealClient.objFlag == grabi)
                        {
                            insim.Send(new IS_BTN
                            {
                                ReqI = 255,
                                UCID = RealClient.UniqueID,
                                ClickID = grabj,
                                BStyle = CLICK | LIGHT,
                                T = 57,
                                L = grabl,
                                W = 6,
                                H = 5,
                                Text = ObjectMenu[grabi]
                            });
                        }
                        else
                        {
                            insim.Send(new IS_BTN
                            {
                                ReqI = 255,
                                UCID = RealClient.UniqueID,
                                ClickID = grabj,
                                BStyle = CLICK | DARK,
                                T = 57,
                                L = grabl,
                                W = 6,
                                H = 5,
                                Text = ObjectMenu[grabi]
                            });
                        }
                        RealClient.newID = (byte)(grabj + 1);
                    }
                    // Clears ids from newID (25) up to the previous view's first free id.
                    for (byte i = RealClient.newID; i <= RealClient.oldID; i++) // clear actual values
                    {
                        insim.Send(new IS_BFN
                        {
                            ReqI = 255,
                            UCID = RealClient.UniqueID,
                            ClickID = i,
                        });
                    }
                    #endregion
                    }
                    break;
                #endregion
                #region 2 Cones
                case 2:
                    // Cones have no flag row. The list fills ids 11–25 and sets newID to 26.
                    RealClient.oldID = RealClient.newID;

                    if (clickid < 26)
                    {
                        #region Cones
                        string[] ObjectMenu = new[]
                        {
                            "Cone Red",
                            "Cone Red2",
                            "Cone Red3",
                            "Cone Blue",
                            "Cone Blue2",
                            "Cone Green",
                            "Cone Green2",
                            "Cone Orange",
                            "Cone White",
                            "Cone Yellow",
                            "Cone Yellow2",
                            "Cone Red Ptr",
                            "Cone Blue Ptr",
                            "Cone Green Ptr",
                            "Cone Yellow Ptr"
                        };
                        int grabi = 0; //array grabber
                        byte grabj = 11; //new ID
                        byte grabk = 7; //top button

                        for (; grabi < ObjectMenu.Length; grabi++, grabj++, grabk = (byte)(grabk + 5)) // scroll through our options
                        {
                            if (clickid - grabj == 0)
                            {
                                insim.Send(new IS_BTN
                                {
                                    ReqI = 255,
                                    UCID = RealClient.UniqueID,
                                    ClickID = grabj,
                                    BStyle = CLICK | LIGHT,
                                    T = grabk,
                                    L = 175,
                                    W = 25,
                                    H = 5,
                                    Text = "^7" + ObjectMenu[grabi]
                                });
                            }
                            else
                            {
                                insim.Send(new IS_BTN
                                {
                                    ReqI = 255,
                                    UCID = RealClient.UniqueID,
                                    ClickID = grabj,
                                    BStyle = CLICK | LIGHT,
                                    T = grabk,
                                    L = 175,
                                    W = 25,
                                    H = 5,
                                    Text = "^0" + ObjectMenu[grabi]
                                });
                            }
                            RealClient.newID = (byte)(grabj + 1);
                        }
                    }
                    for (byte i = RealClient.newID; i <= RealClient.oldID; i++) // clear actual values
                    {
                        insim.Send(new IS_BFN
                        {
                            ReqI = 255,
                            UCID = RealClient.UniqueID,
                            ClickID = i,
                        });
                    }
                    #endregion
                    break;
                #endregion
                #region 3 Tyres
                case 3:
                    {
                    // The tyre list at 11–18 is redrawn for clicks below 19. The six colour dots
                    // take ids 19–24 on row 47, 4 units apart, and leave newID at 25.
                    RealClient.oldID = RealClient.newID;
                    string[] ObjectMenu;
                    int grabi;
                    byte grabj;
                    byte grabk;

                    if (clickid < 19)
                    {
                        #region Tyres
                        ObjectMenu = new[]
                        {
                            "Tyre Single",
                            "Tyre Stack2",
                            "Tyre stack3",
                            "Tyre Stack4",
                            "Tyre Single Big",
                            "Tyre Stack2 Big",
                            "Tyre stack3 Big",
                            "Tyre Stack4 Big"
                        };
                        grabi = 0; //array grabber
                        grabj = 11; //new ID
                        grabk = 7; //top button

                        for (; grabi < ObjectMenu.Length; grabi++, grabj++, grabk = (byte)(grabk + 5)) // scroll through our options
                        {
                            if (clickid - grabj == 0)
                            {
                                insim.Send(new IS_BTN
                                {
                                    ReqI = 255,
                                    UCID = RealClient.UniqueID,
                                    ClickID = grabj,
                                    BStyle = CLICK | LIGHT,
                                    T = grabk,
                                    L = 175,
                                    W = 25,
                                    H = 5,
                                    Text = "^7" + ObjectMenu[grabi]
                                });
                            }
                            else
                            {
                                insim.Send(new IS_BTN
                                {
                                    ReqI = 255,
                                    UCID = RealClient.UniqueID,
                                    ClickID = grabj,
                                    BStyle = CLICK | LIGHT,
                                    T = grabk,
                                    L = 175,
                                    W = 25,
                                    H = 5,
                                    Text = "^0" + ObjectMenu[grabi]
                                });
                            }
                        }
                    }
                    #endregion
                    #region Flags
                    ObjectMenu = new[]
                    {
                        "^0•",
                        "^7•",
                        "^1•",
                        "^4•",
                        "^2•",
                        "^3•"
                    };
                    grabi = 0; //array grabber
                    // Tyre dots start at 19, right after the eight tyre entries at 11–18.
                    grabj = 19; //new ID
                    byte grabl = 175; //left button

                    for (; grabi < ObjectMenu.Length; grabi++, grabj++, grabl = (byte)(grabl + 4)) // scroll through our options
                    {
                        // objFlag 0 lights the first dot, which is the state every tab click
                        // leaves.
                        if (RealClient.objFlag == grabi)
                        {
                            insim.Send(new IS_BTN
                            {
                                ReqI = 255,
                                UCID = RealClient.UniqueID,
                                ClickID = grabj,
                                BStyle = CLICK | LIGHT,
                                T = 47,
                                L = grabl,
                                W = 4,
                                H = 5,
                                Text = ObjectMenu[grabi]
                            });
                        }
                        else
                        {
                            insim.Send(new IS_BTN
                            {
                                ReqI = 255,
                                UCID = RealClient.UniqueID,
                                ClickID = grabj,
                                BStyle = CLICK | DARK,
                                T = 47,
                                L = grabl,
                                W = 4,
                                H = 5,
                                Text = ObjectMenu[grabi]
                            });
                        }
                        RealClient.newID = (byte)(grabj + 1);
                    }
                    for (byte i = RealClient.newID; i <= RealClient.oldID; i++) // clear actual values
                    {
                        insim.Send(new IS_BFN
                        {
                            ReqI = 255,
                            UCID = RealClient.UniqueID,
                            ClickID = i,
                        });
                    }
                    #endregion
                    }
                    break;
                #endregion
                #region 4 Markers
                case 4:
                    // The marker list uses ids 11–32, the whole list range, and leaves newID at
                    // 33.
                    RealClient.oldID = RealClient.newID;

                    if (clickid < 33)
                    {
                        #region Markers
                        string[] ObjectMenu = new[]
                        {
                            "Marker Curve L",
                            "Marker Curve R",
                            "Marker L",
                            "Marker R",
                            "Marker Hard L",
                            "Marker Hard R",
                            "Marker L R",
                            "Marker R L",
                            "Marker S L",
                            "Marker S R",
                            "Marker S2 L",
                            "Marker S2 R",
                            "Marker U L",
                            "Marker U R",
                            "Marker 25",
                            "Marker 50",
                            "Marker 75",
                            "Marker 100",
                            "Marker 125",
                            "Marker 150",
                            "Marker 200",
                            "Marker 250"
                        };
                        int grabi = 0; //array grabber
                        byte grabj = 11; //new ID
                        byte grabk = 7; //top button

                        for (; grabi < ObjectMenu.Length; grabi++, grabj++, grabk = (byte)(grabk + 5)) // scroll through our options
                        {
                            if (clickid - grabj == 0)
                            {
                                insim.Send(new IS_BTN
                                {
                                    ReqI = 255,
                                    UCID = RealClient.UniqueID,
                                    ClickID = grabj,
                                    BStyle = CLICK | LIGHT,
                                    T = grabk,
                                    L = 175,
                                    W = 25,
                                    H = 5,
                                    Text = "^7" + ObjectMenu[grabi]
                                });
                            }
                            else
                            {
                                insim.Send(new IS_BTN
                                {
                                    ReqI = 255,
                                    UCID = RealClient.UniqueID,
                                    ClickID = grabj,
                                    BStyle = CLICK | LIGHT,
                                    T = grabk,
                                    L = 175,
                                    W = 25,
                                    H = 5,
                                    Text = "^0" + ObjectMenu[grabi]
                                });
                            }
                            RealClient.newID = (byte)(grabj + 1);
                        }
                    }
                    for (byte i = RealClient.newID; i <= RealClient.oldID; i++) // clear actual values
                    {
                        insim.Send(new IS_BFN
                        {
                            ReqI = 255,
                            UCID = RealClient.UniqueID,
                            ClickID = i,
                        });
                    }
                    #endregion
                    break;
                #endregion
                #region 5 Objects
                case 5:
                    // The object list uses ids 11–32, with the same layout as the markers.
                    RealClient.oldID = RealClient.newID;

                    if (clickid < 33)
                    {
                        #region Objects
                        string[] ObjectMenu = new[]
                        {
                            "Armco1",
                            "Armco3",
                            "Armco5",
                            "Barrier Long",
                            "Barrier Red",
                            "Barrier White",
                            "Banner1",
                            "Banner2",
                            "Ramp1",
                            "Ramp2",
                            "Speed Hump 10m",
                            "Speed Hump 6m",
                            "Post Green",
                            "Post Orange",
                            "Post Red",
                            "Post White",
                            "Bail",
                            "Railing",
                            "Sign Keep Left",
                            "Sign Keep Right",
                            "Sign Speed 80",
                            "Sign Speed 50"
                        };
                        int grabi = 0; //array grabber
                        byte grabj = 11; //new ID
                        byte grabk = 7; //top button

                        for (; grabi < ObjectMenu.Length; grabi++, grabj++, grabk = (byte)(grabk + 5)) // scroll through our options
                        {
                            if (clickid - grabj == 0)
                            {
                                insim.Send(new IS_BTN
                                {
                                    ReqI = 255,
                                    UCID = RealClient.UniqueID,
                                    ClickID = grabj,
                                    BStyle = CLICK | LIGHT,
                                    T = grabk,
                                    L = 175,
                                    W = 25,
                                    H = 5,
                                    Text = "^7" + ObjectMenu[grabi]
                                });
                            }
                            else
                            {
                                insim.Send(new IS_BTN
                                {
                                    ReqI = 255,
                                    UCID = RealClient.UniqueID,
                                    ClickID = grabj,
                                    BStyle = CLICK | LIGHT,
                                    T = grabk,
                                    L = 175,
                                    W = 25,
                                    H = 5,
                                    Text = "^0" + ObjectMenu[grabi]
                                });
                            }
                            RealClient.newID = (byte)(grabj + 1);
                        }
                    }
                    for (byte i = RealClient.newID; i <= RealClient.oldID; i++) // clear actual values
                    {
                        insim.Send(new IS_BFN
                        {
                            ReqI = 255,
                            UCID = RealClient.UniqueID,
                            ClickID = i,
                        });
                    }
                    #endregion
                    break;
                #endregion
                #region 6 Marshall
                case 6:
                    // The list (11–20) is redrawn only for picks below 21. The width label (21)
                    // and the five width buttons (22–26) are drawn on every call, and newID is
                    // fixed at 27 before the last clear loop.
                    if (clickid < 21)
                    {
                        RealClient.oldID = RealClient.newID;
                        #region Marshall
                        string[] ObjectMenu = new[]
                        {
                            "Route Checker",
                            "invisible",
                            "marshall",
                            "point left",
                            "point right",
                            "Start Position",
                            "Finish Line",
                            "Checkpoint1",
                            "Checkpoint2",
                            "Checkpoint3",
                        };
                        int grabi = 0; //array grabber
                        byte grabj = 11; //new ID
                        byte grabk = 7; //top button

                        for (; grabi < ObjectMenu.Length; grabi++, grabj++, grabk = (byte)(grabk + 5)) // scroll through our options
                        {
                            if (clickid - grabj == 0)
                            {
                                insim.Send(new IS_BTN
                                {
                                    ReqI = 255,
                                    UCID = RealClient.UniqueID,
                                    ClickID = grabj,
                                    BStyle = CLICK | LIGHT,
                                    T = grabk,
                                    L = 175,
                                    W = 25,
                                    H = 5,
                                    Text = "^7" + ObjectMenu[grabi]
                                });
                            }
                            else
                            {
                                insim.Send(new IS_BTN
                                {
                                    ReqI = 255,
                                    UCID = RealClient.UniqueID,
                                    ClickID = grabj,
                                    BStyle = CLICK | LIGHT,
                                    T = grabk,
                                    L = 175,
                                    W = 25,
                                    H = 5,
                                    Text = "^0" + ObjectMenu[grabi]
                                });
                            }
                        }
                        for (byte i = RealClient.newID; i <= RealClient.oldID; i++) // clear actual values
                        {
                            insim.Send(new IS_BFN
                            {
                                ReqI = 255,
                                UCID = RealClient.UniqueID,
                                ClickID = i,
                            });
                        }
                        #endregion
                    }
                    // The label is clickable, but AutocrossClicks takes no action for id 21 in
                    // this tab.
                    insim.Send(new IS_BTN
                    {
                        ReqI = 255,
                        UCID = RealClient.UniqueID,
                        ClickID = 21,
                        BStyle = CLICK | LIGHT,
                        T = 57,
                        L = 175,
                        W = 25,
                        H = 5,
                        Text = "^0Checkpoints Width:",
                    });
                    string[] ObjectMenu2 = new[]
                        {
                            "10m",
                            "20m",
                            "30m",
                            "40m",
                            "60m"
                        };
                    int grabi2 = 0; //array grabber
                    byte grabj2 = 22; //new ID
                    byte grabl2 = 175; //left button

                    for (; grabi2 < ObjectMenu2.Length; grabi2++, grabj2++, grabl2 = (byte)(grabl2 + 5)) // scroll through our options
                    {
                        // A width button is light only when its id equals clickid; the stored
                        // objFlag is not used to choose it.
                        if (clickid - grabj2 == 0)
                        {
                            insim.Send(new IS_BTN
                            {
                                ReqI = 255,
                                UCID = RealClient.UniqueID,
                                ClickID = grabj2,
                                BStyle = CLICK | LIGHT,
                                T = 62,
                                L = grabl2,
                                W = 5,
                                H = 5,
                                Text = "^7" + ObjectMenu2[grabi2]
                            });
                        }
                        else
                        {
                            insim.Send(new IS_BTN
                            {
                                ReqI = 255,
                                UCID = RealClient.UniqueID,
                                ClickID = grabj2,
                                BStyle = CLICK | DARK,
                                T = 62,
                                L = grabl2,
                                W = 5,
                                H = 5,
                                Text = "^7" + ObjectMenu2[grabi2]
                            });
                        }
                    }
                    // newID is fixed at 27, one past the last width button.
                    RealClient.newID = 27;
                    for (byte i = RealClient.newID; i <= RealClient.oldID; i++) // clear actual values
                    {
                        insim.Send(new IS_BFN
                        {
                            ReqI = 255,
                            UCID = RealClient.UniqueID,
                            ClickID = i,
                        });
                    }
                    break;
                #endregion
            }
        }
        /// <summary>
        /// Returns the display name, the second string in ObjMap, or null for an index with no
        /// entry. LogObject concatenates it into the list label, where null adds nothing.
        /// </summary>
        public static string GetObjName(byte Index)
        {
            string[] o;
            if (ObjMap.TryGetValue(Index, out o))
                return o[1];
            else return null;
        }
        /// <summary>
        /// Returns the first byte of the ObjWL entry, or 0 when the index has no entry, so the
        /// marshall index 255 gives 0.
        /// </summary>
        public static byte GetObjWidth(byte Index)
        {
            byte[] o;
            if (ObjWL.TryGetValue(Index, out o))
                return o[0];
            else return 0;
        }
        /// <summary>
        /// Returns the second byte of the entry; Armco5 (98) gives 225.
        /// </summary>
        public static byte GetObjLength(byte Index)
        {
            byte[] o;
            if (ObjWL.TryGetValue(Index, out o))
                return o[1];
            else return 0;
        }
        /// <summary>
        /// Returns the third byte of the entry, or 0 when the index has no entry; cones give 10.
        /// </summary>
        public static byte GetObjHeight(byte Index)
        {
            byte[] o;
            if (ObjWL.TryGetValue(Index, out o))
                return o[2];
            else return 0;
        }
        /// <summary>
        /// Sends one IS_AXM add per object of the chosen pattern, records each in the Pattern lists
        /// for the Delete button, and counts it in PatternObjectsAdded. Lines and squares walk from
        /// the editing position and leave objX and objY at the end point, while circles leave the
        /// centre where it was. Afterwards PatternObjectsToAdd, Indexer and Pattern are reset to 0,
        /// 10 and 0, so the next Add needs a pattern chosen again. Exceptions are caught and
        /// dropped without console output.
        /// </summary>
        private void AutocrossPatterns(byte ucid)
        {
            clsConnection RealClient = Connections[GetUcid(ucid)];
            try
            {
                switch (RealClient.Pattern)
                {
                    #region Line - Width
                    case 1: // Line - Width
                        // Each object is recorded and packed at the current position before the
                        // step, so the first sits on the editing position. The step runs against
                        // the heading on both axes: Indexer 10 at objH 0 places objects at X,
                        // X−10, X−20 and leaves objX at X−30.
                        for (int i = 0; i < RealClient.PatternObjectsToAdd; i++)
                        {
                            RealClient.PatternArrayX.Add(RealClient.objX);
                            RealClient.PatternArrayY.Add(RealClient.objY);
                            RealClient.PatternArrayZ.Add(RealClient.objZ);
                            RealClient.PatternArrayH.Add(RealClient.objH);
                            RealClient.PatternArrayIndex.Add(RealClient.objIndex);
                            RealClient.PatternArrayFlag.Add(RealClient.objFlag);

                            CartesianIndexA = -1;
                            CartesianIndexB = -1;

                            // A fresh packet is built for each object, holding one ObjectInfo.
                            IS_AXM axm = new IS_AXM();
                            axm.PMOAction = ActionFlags.PMO_ADD_OBJECTS;
                            axm.Info.Add(new ObjectInfo { X = RealClient.objX, Y = RealClient.objY, Zchar = RealClient.objZ, Heading = RealClient.objH, Index = RealClient.objIndex, Flags = RealClient.objFlag });
                            
                            // The short cast applies to the step before adding, so a step under
                            // one unit on an axis, such as the X part at 90 degrees, adds nothing.
                            RealClient.objX += (short)(RealClient.Indexer * Math.Cos(0.017453292519943295 * RealClient.objH / 0.7111111111111111) * CartesianIndexA);
                            RealClient.objY += (short)(RealClient.Indexer * Math.Sin(0.017453292519943295 * RealClient.objH / 0.7111111111111111) * CartesianIndexB);
                            insim.Send(axm);
                            RealClient.PatternObjectsAdded++;
                        }
                        RealClient.PatternObjectsToAdd = 0;
                        RealClient.Indexer = 10;
                        RealClient.Pattern = 0;
                        break;
                    #endregion
                    #region Line - Length
                    case 2: // Line - Length
                        // The line along the length steps with X gaining Indexer times sin and Y
                        // losing Indexer times cos. At objH 0 with Indexer 10, objects go to Y,
                        // Y−10 and Y−20.
                        for (int i = 0; i < RealClient.PatternObjectsToAdd; i++)
                        {
                            RealClient.PatternArrayX.Add(RealClient.objX);
                            RealClient.PatternArrayY.Add(RealClient.objY);
                            RealClient.PatternArrayZ.Add(RealClient.objZ);
                            RealClient.PatternArrayH.Add(RealClient.objH);
                            RealClient.PatternArrayIndex.Add(RealClient.objIndex);
                            RealClient.PatternArrayFlag.Add(RealClient.objFlag);

                            CartesianIndexA = 1;
                            CartesianIndexB = -1;

                            IS_AXM axm = new IS_AXM();
                            axm.PMOAction = ActionFlags.PMO_ADD_OBJECTS;
                            axm.Info.Add(new ObjectInfo { X = RealClient.objX, Y = RealClient.objY, Zchar = RealClient.objZ, Heading = RealClient.objH, Index = RealClient.objIndex, Flags = RealClient.objFlag });

                            RealClient.objX += (short)(RealClient.Indexer * Math.Sin(0.017453292519943295 * RealClient.objH / 0.7111111111111111) * CartesianIndexA);
                            RealClient.objY += (short)(RealClient.Indexer * Math.Cos(0.017453292519943295 * RealClient.objH / 0.7111111111111111) * CartesianIndexB);
                            insim.Send(axm);
                            RealClient.PatternObjectsAdded++;
                        }
                        RealClient.PatternObjectsToAdd = 0;
                        RealClient.Indexer = 10;
                        RealClient.Pattern = 0;
                        break;
                    #endregion
                    #region Square
                    case 3: // Square
                        // PatternObjectsToAdd is reused as the running object number for the
                        // square, so any count typed for a line is discarded here.
                        RealClient.PatternObjectsToAdd = 0;
                        // The loop count is fixed at SquareSide * 4 before the counter starts
                        // changing.
                        for (int i = 0; i < (RealClient.SquareSide*4); i++)
                        {
                            // The side is chosen from the running number, with S = SquareSide, and
                            // the step comes before recording, so no object sits on the start
                            // point. With S 2, Indexer 10 and start (0,0), numbers 0–2 move X to
                            // 10, 20 and 30, and numbers 3–4 move Y to 10 and 20. Numbers 5–6 move
                            // X back to 20 and 10, and number 7 moves Y to 10. The square ignores
                            // heading and steps along the layout axes.
                            if (RealClient.PatternObjectsToAdd < RealClient.SquareSide+1)
                            {                 
                                RealClient.objX += RealClient.Indexer;
                            }
                            else if (RealClient.PatternObjectsToAdd > RealClient.SquareSide && RealClient.PatternObjectsToAdd < (RealClient.SquareSide*2)+1)
                            {
                                RealClient.objY += RealClient.Indexer;
                            }
                            else if (RealClient.PatternObjectsToAdd > RealClient.SquareSide*2 && RealClient.PatternObjectsToAdd < (RealClient.SquareSide*3)+1)
                            {
                                RealClient.objX -= RealClient.Indexer;
                            }
                            else if (RealClient.PatternObjectsToAdd > RealClient.SquareSide * 3 && RealClient.PatternObjectsToAdd < (RealClient.SquareSide * 4) + 1)
                            {
                                RealClient.objY -= RealClient.Indexer;
                            }
                            RealClient.PatternArrayX.Add(RealClient.objX);
                            RealClient.PatternArrayY.Add(RealClient.objY);
                            RealClient.PatternArrayZ.Add(RealClient.objZ);
                            RealClient.PatternArrayH.Add(RealClient.objH);
                            RealClient.PatternArrayIndex.Add(RealClient.objIndex);
                            RealClient.PatternArrayFlag.Add(RealClient.objFlag);

                            IS_AXM axm = new IS_AXM();
                            axm.PMOAction = ActionFlags.PMO_ADD_OBJECTS;
                            axm.Info.Add(new ObjectInfo { X = RealClient.objX, Y = RealClient.objY, Zchar = RealClient.objZ, Heading = RealClient.objH, Index = RealClient.objIndex, Flags = RealClient.objFlag });
                            insim.Send(axm);
                            RealClient.PatternObjectsToAdd++;
                            RealClient.PatternObjectsAdded++;
                        }
                        RealClient.PatternObjectsToAdd = 0;
                        RealClient.Indexer = 10;
                        RealClient.Pattern = 0;
                        break;
                    #endregion
                    #region Circle
                    case 4: // Circle
                        // The loop runs 360 / CircleEdgeSpace times with integer division. Spacing
                        // 7 gives 51 objects at 7-degree steps, leaving a 10-degree gap where the
                        // ring closes.
                        for (int i = 0; i < (360 / RealClient.CircleEdgeSpace); i++)
                        {
                            // circleX, circleY and circleZ hold only the current object's values;
                            // objX and objY stay as the centre.
                            RealClient.circleZ = RealClient.CircleHeight;
                            // Indexer is used as the angle in degrees and grows by the spacing
                            // before each object, so the ring starts one spacing after its current
                            // value, which is 10 after any earlier pattern. With Indexer 10,
                            // spacing 90, radius 16 and centre (0,0), angles 100, 190, 280 and 370
                            // give (−2,15), (−15,−2), (2,−15) and (15,2).
                            RealClient.Indexer = (short)(RealClient.Indexer + RealClient.CircleEdgeSpace);
                            // Unlike the line steps, the angle is not divided by 0.7111 because
                            // Indexer already holds degrees. objH only sets each object's own
                            // heading.
                            RealClient.circleX = (short)((RealClient.objX + RealClient.CircleRadius * Math.Cos(RealClient.Indexer * 0.017453292519943295)));
                            RealClient.circleY = (short)((RealClient.objY + RealClient.CircleRadius * Math.Sin(RealClient.Indexer * 0.017453292519943295)));


                            RealClient.PatternArrayX.Add(RealClient.circleX);
                            RealClient.PatternArrayY.Add(RealClient.circleY);
                            RealClient.PatternArrayZ.Add(RealClient.circleZ);
                            RealClient.PatternArrayH.Add(RealClient.objH);
                            RealClient.PatternArrayIndex.Add(RealClient.objIndex);
                            RealClient.PatternArrayFlag.Add(RealClient.objFlag);

                            IS_AXM axm = new IS_AXM();
                            axm.PMOAction = ActionFlags.PMO_ADD_OBJECTS;
                            axm.Info.Add(new ObjectInfo { X = RealClient.circleX, Y = RealClient.circleY, Zchar = RealClient.circleZ, Heading = RealClient.objH, Index = RealClient.objIndex, Flags = RealClient.objFlag });
                            insim.Send(axm);
                            RealClient.PatternObjectsAdded++;
                        }
                        RealClient.PatternObjectsToAdd = 0;
                        RealClient.Indexer = 10;
                        RealClient.Pattern = 0;
                        break;
                    #endregion
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Adds (AddOrDel 1) or undoes (0) one single object for the connection. Both modes keep
        /// the object lists, AutocrossObjectsAdded and the on-screen placed list in step; that list
        /// is drawn as one button per object from ObjectsID, with an n/50 count line. The packet is
        /// built from the entry's obj* fields or lists, not from the X to Flag parameters. Index is
        /// used only for the list label.
        /// </summary>
        public void LogObject(byte AddOrDel, short X, short Y, short Z, byte H, byte Index, byte Flag, byte ucid)
        {
            clsConnection RealClient = Connections[GetUcid(ucid)];

            try
            {
                switch (AddOrDel)
                {
                    #region 0 = Undo
                    case 0: // undo 
                        IS_AXM INFO = new IS_AXM();
                        INFO.PMOAction = ActionFlags.PMO_DEL_OBJECTS;
                        // Reads the last list entry, which the extra entry at index 0 places at
                        // index AutocrossObjectsAdded, and deletes that exact object from the
                        // layout before dropping it from every list.
                        INFO.Info.Add(new ObjectInfo { X = (short)RealClient.ObjectArrayX[RealClient.AutocrossObjectsAdded], Y = (short)RealClient.ObjectArrayY[RealClient.AutocrossObjectsAdded], Zchar = (short)RealClient.ObjectArrayZ[RealClient.AutocrossObjectsAdded], Heading = (byte)RealClient.ObjectArrayH[RealClient.AutocrossObjectsAdded], Index = (byte)RealClient.ObjectArrayIndex[RealClient.AutocrossObjectsAdded], Flags = (byte)RealClient.ObjectArrayFlag[RealClient.AutocrossObjectsAdded] });
                        insim.Send(INFO);
                        RealClient.ObjectArrayX.RemoveAt(RealClient.AutocrossObjectsAdded);
                        RealClient.ObjectArrayY.RemoveAt(RealClient.AutocrossObjectsAdded);
                        RealClient.ObjectArrayZ.RemoveAt(RealClient.AutocrossObjectsAdded);
                        RealClient.ObjectArrayH.RemoveAt(RealClient.AutocrossObjectsAdded);
                        RealClient.ObjectArrayIndex.RemoveAt(RealClient.AutocrossObjectsAdded);
                        RealClient.ObjectArrayFlag.RemoveAt(RealClient.AutocrossObjectsAdded);
                        // ObjectsID points one past the last label drawn, so it is stepped back
                        // first and that id is deleted below. The label top moves up 4; undoing
                        // the 26th object, the first in the right column, sets the top to 170
                        // instead.
                        if (RealClient.AutocrossObjectsAdded <= 25)
                        {
                            RealClient.ObjectsID--;
                            RealClient.ObjectsButtonTop = (byte)(RealClient.ObjectsButtonTop - 4);
                        }
                        else if (RealClient.AutocrossObjectsAdded > 25)
                        {
                            if (RealClient.AutocrossObjectsAdded == 26)
                            {
                                RealClient.ObjectsID--;
                                RealClient.ObjectsButtonTop = 170;
                            }
                            else
                            {
                                RealClient.ObjectsID--;
                                RealClient.ObjectsButtonTop = (byte)(RealClient.ObjectsButtonTop - 4);
                            }
                        }
                        // Deletes the label that the decremented ObjectsID names, which belongs to
                        // the object just undone.
                        insim.Send(new IS_BFN
                        {
                            ReqI = 255,
                            UCID = ucid,
                            ClickID = RealClient.ObjectsID
                        });
                        // The count is lowered only after the label bookkeeping, so the checks
                        // above still see the count from before the undo: it equals 26 while the
                        // 26th object is being undone.
                        RealClient.AutocrossObjectsAdded--;
                        // The status buttons are redrawn with the lowered count, showing 12/50
                        // after the thirteenth object is undone.
                        insim.Send(new IS_BTN
                        {
                            ReqI = 255,
                            UCID = ucid,
                            ClickID = 157,
                            BStyle = DARK,
                            T = 170,
                            L = 5,
                            W = 40,
                            H = 4,
                            Text = ""
                        });
                        insim.Send(new IS_BTN
                        {
                            ReqI = 255,
                            UCID = ucid,
                            ClickID = 159,
                            BStyle = DARK,
                            T = 66,
                            L = 5,
                            W = 40,
                            H = 4,
                            Text = "^7" + RealClient.AutocrossObjectsAdded + "/" + AutocrossObjectsMax
                        });
                        insim.Send(new IS_BTN
                        {
                            ReqI = 255,
                            UCID = ucid,
                            ClickID = 160,
                            BStyle = DARK,
                            T = 66,
                            L = 5,
                            W = 40,
                            H = 108,
                            Text = ""
                        });
                        // The editing position and object settings return to the new last entry,
                        // so the next Add or move continues from the previous object. After
                        // undoing the only object, this is the entry at index 0.
                        RealClient.objX = (short)RealClient.ObjectArrayX[RealClient.AutocrossObjectsAdded];
                        RealClient.objY = (short)RealClient.ObjectArrayY[RealClient.AutocrossObjectsAdded];
                        RealClient.objZ = (short)RealClient.ObjectArrayZ[RealClient.AutocrossObjectsAdded];
                        RealClient.objH = (byte)RealClient.ObjectArrayH[RealClient.AutocrossObjectsAdded];
                        RealClient.objIndex = (byte)RealClient.ObjectArrayIndex[RealClient.AutocrossObjectsAdded];
                        RealClient.objFlag = (byte)RealClient.ObjectArrayFlag[RealClient.AutocrossObjectsAdded];
                        break;
                    #endregion
                    #region 1 = Add
                    case 1: // Add
                        IS_AXM info = new IS_AXM();
                        info.PMOAction = ActionFlags.PMO_ADD_OBJECTS;
                        // Index 0 with objFlagnr 6–10 (start, finish and checkpoints in the
                        // marshall tab) and index 255 with objFlagnr 1–5 build their flag byte
                        // here instead of stepping by the aligner.
                        if (RealClient.objIndex == 0) // IS_MARSHALL PACKET
                        {
                            // Kind 6 (start position) is refused with a message and returns before
                            // any packet is sent or any counter changes.
                            switch (RealClient.objFlagnr)
                            {
                                case 6:
                                    insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Route Checkers & Start Position cannot be added at the moment." });
                                    return;
                                case 7:
                                    // ORs a kind number and 0x80 into the width value chosen in
                                    // the marshall tab: finish (7) with the 10m button's 8 gives 8
                                    // | 4 | 128 = 140. objFlag is overwritten with the result, and
                                    // ORing the same bits again on a second Add leaves it
                                    // unchanged.
                                    RealClient.objFlag = Convert.ToByte(0x4 | RealClient.objFlag | 0x80);
                                    break;
                                case 8:
                                    RealClient.objFlag = Convert.ToByte(0x5 | RealClient.objFlag | 0x80);
                                    break;
                                case 9:
                                    RealClient.objFlag = Convert.ToByte(0x6 | RealClient.objFlag | 0x80);
                                    break;
                                case 10:
                                    RealClient.objFlag = Convert.ToByte(0x7 | RealClient.objFlag | 0x80);
                                    break;
                            }
                            // Each such Add first moves the editing position 50 units down the Y
                            // axis, about 3 m at 16 per metre, so repeated adds land 50 units
                            // apart.
                            RealClient.objY = (short)(RealClient.objY - 50);
                        }
                        else if (RealClient.objIndex == 255)
                        {
                            switch (RealClient.objFlagnr)
                            {
                                // Kind 1 (route checker) is refused the same way, before anything
                                // is sent.
                                case 1:
                                    insim.Send(new IS_MTC { UCID = RealClient.UniqueID, Msg = "^7Route Checkers & Start Position cannot be added at the moment." });
                                    return;
                                case 2: // 4
                                    // Kinds 2–5 add 0x4–0x7, the same bits as kinds 7–10 above:
                                    // kind 3 with 21 gives 21 | 5 | 128 = 149.
                                    RealClient.objFlag = Convert.ToByte(0x4 | RealClient.objFlag | 0x80);
                                    break;
                                case 3: // 5
                                    RealClient.objFlag = Convert.ToByte(0x5 | RealClient.objFlag | 0x80);
                                    break;
                                case 4: // 6
                                    RealClient.objFlag = Convert.ToByte(0x6 | RealClient.objFlag | 0x80);
                                    break;
                                case 5: // 7
                                    RealClient.objFlag = Convert.ToByte(0x7 | RealClient.objFlag | 0x80);
                                    break;
                            }
                            RealClient.objY = (short)(RealClient.objY - 50);
                        }
                        else //Regular Pckt
                        {
                            // Regular objects step by their own size from the last position along
                            // the chosen aligner, using the same heading-to-radians conversion as
                            // the move buttons. WL adds ObjectW along the heading and WR subtracts
                            // it. LU adds ObjectL across the heading (X by sin, Y by −cos), and LD
                            // reverses LU. A red cone (W 6) at objH 0 with WL moves X by +6.
                            switch (RealClient.ObjectAlligner)
                            {
                                case 1: //W/L
                                    CartesianIndexA = 1;
                                    CartesianIndexB = 1;

                                    RealClient.objXindexer = ((short)(RealClient.ObjectW * Math.Cos(0.017453292519943295 * RealClient.objH / 0.7111111111111111) * CartesianIndexA));
                                    RealClient.objYindexer = ((short)(RealClient.ObjectW * Math.Sin(0.017453292519943295 * RealClient.objH / 0.7111111111111111) * CartesianIndexB));
                                    break;
                                case 2: //W/R
                                    CartesianIndexA = -1;
                                    CartesianIndexB = -1;

                                    RealClient.objXindexer = ((short)(RealClient.ObjectW * Math.Cos(0.017453292519943295 * RealClient.objH / 0.7111111111111111) * CartesianIndexA));
                                    RealClient.objYindexer = ((short)(RealClient.ObjectW * Math.Sin(0.017453292519943295 * RealClient.objH / 0.7111111111111111) * CartesianIndexB));
                                    break;
                                case 3: //L/U
                                    CartesianIndexA = 1;
                                    CartesianIndexB = -1;

                                    RealClient.objXindexer = ((short)(RealClient.ObjectL * Math.Sin(0.017453292519943295 * RealClient.objH / 0.7111111111111111) * CartesianIndexA));
                                    RealClient.objYindexer = ((short)(RealClient.ObjectL * Math.Cos(0.017453292519943295 * RealClient.objH / 0.7111111111111111) * CartesianIndexB));
                                    break;
                                case 4: //L/D
                                    CartesianIndexA = -1;
                                    CartesianIndexB = 1;

                                    RealClient.objXindexer = ((short)(RealClient.ObjectL * Math.Sin(0.017453292519943295 * RealClient.objH / 0.7111111111111111) * CartesianIndexA));
                                    RealClient.objYindexer = ((short)(RealClient.ObjectL * Math.Cos(0.017453292519943295 * RealClient.objH / 0.7111111111111111) * CartesianIndexB));
                                    break;
                            }
                            // The step is applied before sending, so each Add places its object
                            // one step from the previous one, and the first Add after opening is
                            // already one step from the car. Heading wraps as a byte: objH 250
                            // plus objHindexer 10 gives 4.
                            RealClient.objX = ((short)(RealClient.objX + RealClient.objXindexer));
                            RealClient.objY = ((short)(RealClient.objY + RealClient.objYindexer));
                            RealClient.objZ = ((short)(RealClient.objZ + RealClient.objZindexer));
                            RealClient.objH = ((byte)(RealClient.objH + RealClient.objHindexer));
                        }
                        // The packet uses the adjusted obj* values, and the same values are
                        // appended to the lists, so undo and moves later delete exactly what was
                        // sent.
                        info.Info.Add(new ObjectInfo { X = RealClient.objX, Y = RealClient.objY, Zchar = RealClient.objZ, Heading = RealClient.objH, Index = RealClient.objIndex, Flags = RealClient.objFlag });
                        insim.Send(info);
                        RealClient.ObjectArrayX.Add(RealClient.objX);
                        RealClient.ObjectArrayY.Add(RealClient.objY);
                        RealClient.ObjectArrayZ.Add(RealClient.objZ);
                        RealClient.ObjectArrayH.Add(RealClient.objH);
                        RealClient.ObjectArrayIndex.Add(RealClient.objIndex);
                        RealClient.ObjectArrayFlag.Add(RealClient.objFlag);
                        // The count rises before the labels are drawn, so the column test below
                        // sees the new count.
                        RealClient.AutocrossObjectsAdded++;
                        // The status buttons are redrawn after the count rises: 157 at the bottom,
                        // 159 with the count such as 13/50, and 160 as the dark panel behind the
                        // label list.
                        insim.Send(new IS_BTN
                        {
                            ReqI = 255,
                            UCID = ucid,
                            ClickID = 157,
                            BStyle = DARK,
                            T = 170,
                            L = 5,
                            W = 40,
                            H = 4,
                            Text = ""
                        });
                        insim.Send(new IS_BTN
                        {
                            ReqI = 255,
                            UCID = ucid,
                            ClickID = 159,
                            BStyle = DARK,
                            T = 66,
                            L = 5,
                            W = 40,
                            H = 4,
                            Text = "^7" + RealClient.AutocrossObjectsAdded + "/" + AutocrossObjectsMax
                        });
                        insim.Send(new IS_BTN
                        {
                            ReqI = 255,
                            UCID = ucid,
                            ClickID = 160,
                            BStyle = DARK,
                            T = 66,
                            L = 5,
                            W = 40,
                            H = 108,
                            Text = ""
                        });
                        // Labels 1–25 go in the left column (left 5) and later ones in the right
                        // column (left 25). Each label shows ObjectsID − 160 as its number, so id
                        // 161 shows 1, followed by the object name.
                        if (RealClient.AutocrossObjectsAdded <= 25)
                        {
                            insim.Send(new IS_BTN
                            {
                                ReqI = 255,
                                UCID = ucid,
                                ClickID = RealClient.ObjectsID,
                                BStyle = LIGHT | LEFT,
                                T = RealClient.ObjectsButtonTop,
                                L = 5,
                                W = 20,
                                H = 4,
                                Text = "^7" + (RealClient.ObjectsID-160) + ".^0 " + GetObjName(Index)
                            });
                        }
                        else
                        {
                            // Only the 26th object resets the top to 70; later ones continue
                            // downward from there.
                            if (RealClient.AutocrossObjectsAdded == 26)
                                RealClient.ObjectsButtonTop = 70;
                            insim.Send(new IS_BTN
                            {
                                ReqI = 255,
                                UCID = ucid,
                                ClickID = RealClient.ObjectsID,
                                BStyle = LIGHT | LEFT,
                                T = RealClient.ObjectsButtonTop,
                                L = 25,
                                W = 20,
                                H = 4,
                                Text = "^7" + (RealClient.ObjectsID - 160) + ".^0 " + GetObjName(Index)
                            });
                        }
                        // ObjectsID and the top advance for the next label, one id and 4 rows;
                        // undo steps both back.
                        RealClient.ObjectsID++;
                        RealClient.ObjectsButtonTop = (byte)(RealClient.ObjectsButtonTop + 4);
                        break;
                        #endregion
                }
            }
            catch
            {
                Console.WriteLine("Plugin_Autocross_LogObject");
            }
        }
        #endregion
    }
}
