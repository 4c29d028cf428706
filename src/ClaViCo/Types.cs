/*
 * Declares the enums and plain data holders that the rest of the ClaViCo class fills from InSim
 * packets and reads back: server and connection settings, per-connection state, autocross layout
 * buffers and object dimensions. None of these types has behaviour, and all state sits in public
 * fields or auto-properties. Whoever holds a reference to an instance therefore reads and changes
 * the same shared values.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Net.NetworkInformation;
using InSimDotNet;
using InSimDotNet.Packets;

namespace ClaViCo {
    #region Status
    /// <summary>
    /// Members take implicit values 0 to 4 in declaration order, so reordering them changes any
    /// numeric value that is stored or compared.
    /// </summary>
    public enum STATUSES { SPECTATING, GARAGE, PITLANE, TRACK, PITSTOP }
    #endregion
    #region Editor
    public enum EDITORMENUS { PATTERNS, CHALK, CONES, TYRES, MARKERS, OBJECTS, MARSHALL }
    /// <summary>
    /// Values run from 0 to 9, so an unassigned INDEXFLAG field reads as START_POSITION.
    /// </summary>
    public enum INDEXFLAG { START_POSITION, ROUTE_CHECKER, INVISIBLE, MARSHALL, POINT_LEFT, POINT_RIGHT, FINISH_LINE, CHECKPOINT1, CHECKPOINT2, CHECKPOINT3 };
    #endregion
    partial class ClaViCo {
    }
    public class Para {
        /// <summary>
        /// Starts at DateTime.MinValue rather than the current time, so an elapsed time computed
        /// against it is meaningless until the field is assigned.
        /// </summary>
        public DateTime UPTIME = DateTime.MinValue;
    }
    public class ServerPara {
        /// <summary>
        /// The byte-typed counts here can hold at most 255.
        /// </summary>
        public byte TOTALCONNECTIONS { get; set; }
        public byte NUMP { get; set; }
        public HostType HOST { get; set; }
        public string HOSTNAME { get; set; }
        public string VERSION { get; set; }
        public string PRODUCT { get; set; }
        public int INSIMVER { get; set; }
        public byte AXSTART { get; set; }
        public string LNAME { get; set; }
        public byte NUMCP { get; set; }
        public int NUMO { get; set; }
        public string TRACKNAME { get; set; }
        public byte WEATHER { get; set; }
        public byte WIND { get; set; }
        public VoteAction VOTEACTION { get; set; }
    }
    public class AutocrossPara {
        /// <summary>
        /// Each IS_AXM is created empty at construction, so these fields are not null unless they
        /// are reassigned.
        /// </summary>
        public IS_AXM STARTPOSITION = new IS_AXM();
        public IS_AXM CHECKPOINTS = new IS_AXM();
        public IS_AXM OBJECTS = new IS_AXM();
        public List<string> LAYOUTSLOADED = new List<string>();
        public LAYOUT LAYOUT = new LAYOUT();
    }
    /// <summary>
    /// Holds the state for one connection, with UCID and PLID as its identifiers; PLID starts at 0
    /// until it is set.
    /// </summary>
    public class Data {
        public byte UCID;
        public string Username, Playername;
        public bool Admin;
        public byte OldClickID, ClickID;
        public bool RightClick, CtrlClick, ShiftClick, DoubleClick;
        public bool BttClick;
        public string BttText;
        public byte PLID = 0;
        public CompCarFlags CompCarFlags;
        public int Lap;
        public byte Position;
        public int X, Y, Z;
        public int H;
        public short Angvel;
        public long Direction;
        public long Speed;
        public byte SubMenu;
        public byte newID;
        public byte oldID;
        public string CarName = string.Empty;
        public string Plate = string.Empty;
        /// <summary>
        /// These four history lists start empty, and nothing in this type keeps their lengths
        /// equal.
        /// </summary>
        public List<int> oldX = new List<int>();
        public List<int> oldY = new List<int>();
        public List<int> oldZ = new List<int>();
        public List<int> oldH = new List<int>();
        public MSG Msg = new MSG();
        /// <summary>
        /// Auto-properties for the most recent packet of each kind stay null until they are
        /// assigned, unlike the list and IS_AXM fields above.
        /// </summary>
        public IS_NCN pNCN { get; set; }
        public IS_NPL pNPL { get; set; }
        public IS_PLL pPLL { get; set; }
        public IS_CNL pCNL { get; set; }
        public IS_ACR pACR { get; set; }
        public IS_AXM pAXM { get; set; }
        public IS_BFN pBFN { get; set; }
        public IS_BTC pBTC { get; set; }
        public IS_BTT pBTT { get; set; }
        public IS_CON pCON { get; set; }
        public IS_CPR pCPR { get; set; }
        public IS_CRS pCRS { get; set; }
        public IS_LAP pLAP { get; set; }
        public IS_MCI pMCI { get; set; }
        public IS_MSO pMSO { get; set; }
        public IS_PEN pPEN { get; set; }
        public PenaltyReason Reason = PenaltyReason.Unknown;
        public int Penalties = 0;
        public IS_PIT pPIT { get; set; }
        public IS_PLA pPLA { get; set; }
        public IS_PLP pPLP { get; set; }
        public IS_PSF pPSF { get; set; }
        public IS_SPX pSPX { get; set; }
        public IS_VTN pVTN { get; set; }
        public byte BtnBox = 0;
        public STATUSES Status = STATUSES.SPECTATING;
        public string Selected = string.Empty;
        public IS_AXM Objects = new IS_AXM();
        /// <summary>
        /// Both pattern values start at 10, not at the default 0.
        /// </summary>
        public byte AddPattern = 10, DelPattern = 10;
        public byte objF, objI;
        /// <summary>
        /// objYindexer starts at 5 while the X, Z and H indexers start at 0.
        /// </summary>
        public short objXindexer = 0, objYindexer = 5, objX, objY;
        public sbyte objZindexer = 0, objZ;
        public byte objHindexer = 0, objH;
        public byte ObjectAlligner = 2;
        public short ObjectW = 50, ObjectL = 50;
        public short AutocrossMultiplier = 32;
        public string PatternName = string.Empty;
        public byte PatternMenu = 0;
        public IS_AXM Pattern = new IS_AXM();
        public IS_AXM PatternOri = new IS_AXM();
        /// <summary>
        /// New connections open the editor on the OBJECTS menu, which has the value 5.
        /// </summary>
        public EDITORMENUS EditorMenu = EDITORMENUS.OBJECTS;
        public bool Import = false;
        public string SelectedLayout = string.Empty;
        public INDEXFLAG indexF;
        public bool Editor = false;
        public bool Layouts = false;
        public int LayoutScroller = 0;
    }
    public class ICP {
        public string ADMIN { get; set; }
        public string HOST { get; set; }
        public ushort PORT { get; set; }
        public char AFFIX { get; set; }
        public ushort INTERVAL { get; set; }
        /// <summary>
        /// PORT is a ushort, so any value from 0 to 65535 fits, and AFFIX holds exactly one
        /// character.
        /// </summary>
        public InSimFlags FLAGS { get; set; }
    }
    public class MSG {
        /// <summary>
        /// Every text field starts as an empty string rather than null, so string methods can be
        /// called on it before any assignment.
        /// </summary>
        public string MESSAGE = string.Empty;
        public string COMMAND = string.Empty;
        public string DATA_STRING = string.Empty;
    }
    public class LAYOUT {
        public byte ACTION { get; set; }
        public string NAME { get; set; }
        public string DIRECTORY { get; set; }
        /// <summary>
        /// Unlike the IS_AXM fields in AutocrossPara, this property is null until it is assigned.
        /// </summary>
        public IS_AXM OBJECTS { get; set; }
        public int INDEX { get; set; }
    }
    public class OBJECT {
        public byte INDEX { get; set; }
        public string TYPE { get; set; }
        public string NAME { get; set; }
        /// <summary>
        /// The dimensions are doubles and carry no unit in this type.
        /// </summary>
        public double WIDTH { get; set; }
        public double LENGTH { get; set; }
        public double HEIGHT { get; set; }
    }
}
