// Stand-in for the InSim.NET library's packets (namespace InSimDotNet.Packets): only the packets,
// members and enums that the programs use. Each packet goes over the wire as one JSON line with
// its name in "Type"; list counts (NumO, NumC) follow the lists they count.
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace InSimDotNet.Packets
{
    public abstract class Packet
    {
        [JsonPropertyOrder(-1)]
        public string Type => GetType().Name;
    }

    [Flags]
    public enum ButtonStyles { None = 0, ISB_C1 = 1, ISB_C2 = 2, ISB_C4 = 4, ISB_CLICK = 8, ISB_LIGHT = 16, ISB_DARK = 32, ISB_LEFT = 64, ISB_RIGHT = 128 }
    [Flags]
    public enum InSimFlags { None = 0, ISF_MCI = 32, ISF_CON = 64, ISF_OBH = 128, ISF_AXM_LOAD = 512, ISF_AXM_EDIT = 1024 }
    [Flags]
    public enum ClickFlags { None = 0, ISB_LMB = 1, ISB_RMB = 2, ISB_CTRL = 4, ISB_SHIFT = 8 }
    [Flags]
    public enum PlayerFlags { None = 0, PIF_SWAPSIDE = 1, PIF_HELP_B = 64, PIF_AUTOGEARS = 8, PIF_AUTOCLUTCH = 512 }
    [Flags]
    public enum CarFlags { None = 0 }
    [Flags]
    public enum CompCarFlags { None = 0 }
    [Flags]
    public enum PassengerFlags : byte { None = 0 }
    /// <summary>
    /// The values here run 0 to 5, unlike the InSim protocol, where TINY_SST is 7. Over this stub's
    /// JSON, only the names reach the wire.
    /// </summary>
    public enum TinyType { TINY_NONE, TINY_SST, TINY_ISM, TINY_NCN, TINY_NPL, TINY_AXI }
    public enum SmallType { SMALL_NONE }
    public enum UserType { MSO_SYSTEM, MSO_USER, MSO_PREFIX }
    public enum ActionFlags { PMO_LOADING_FILE, PMO_ADD_OBJECTS, PMO_DEL_OBJECTS, PMO_CLEAR_ALL }
    public enum ButtonFunction { BFN_DEL_BTN, BFN_CLEAR, BFN_USER_CLEAR }
    public enum MessageSound { SND_SILENT }
    public enum HostType { Guest, Host }
    public enum VoteAction { VOTE_NONE, VOTE_END, VOTE_RESTART, VOTE_QUALIFY }
    public enum TyreCompound { TYRE_R1, TYRE_R2, TYRE_R3, TYRE_R4, TYRE_ROAD_SUPER, TYRE_ROAD_NORMAL, TYRE_HYBRID, TYRE_KNOBBLY }
    public enum LeaveReason { LEAVR_DISCO, LEAVR_TIMEOUT, LEAVR_LOSTCONN, LEAVR_KICKED, LEAVR_BANNED }
    public enum PenaltyReason { Unknown }

    public class ObjectInfo
    {
        public short X { get; set; }
        public short Y { get; set; }
        public short Zchar { get; set; }
        public byte Heading { get; set; }
        public byte Index { get; set; }
        public byte Flags { get; set; }
    }

    public class CompCar
    {
        public byte PLID { get; set; }
        public ushort Lap { get; set; }
        public byte Position { get; set; }
        public CompCarFlags Info { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int Z { get; set; }
        public ushort Speed { get; set; }
        public ushort Direction { get; set; }
        public int Heading { get; set; }
        public short AngVel { get; set; }
    }

    public class Tyres
    {
        public TyreCompound RearLeft { get; set; }
        public TyreCompound FrontLeft { get; set; }
    }

    public class CarContact
    {
        public byte PLID { get; set; }
    }

    // Sent by the programs
    public class IS_ISI : Packet
    {
        public string Admin { get; set; }
        public string IName { get; set; }
        public char Prefix { get; set; }
        public int Interval { get; set; }
        public InSimFlags Flags { get; set; }
    }
    public class IS_MST : Packet { public string Msg { get; set; } }
    public class IS_BTN : Packet
    {
        public byte ReqI { get; set; }
        public byte UCID { get; set; }
        public byte ClickID { get; set; }
        public byte Inst { get; set; }
        public ButtonStyles BStyle { get; set; }
        public byte TypeIn { get; set; }
        public byte L { get; set; }
        public byte T { get; set; }
        public byte W { get; set; }
        public byte H { get; set; }
        public string Text { get; set; }
        public string Caption { get; set; }
    }
    public class IS_MTC : Packet
    {
        public MessageSound Sound { get; set; }
        public byte UCID { get; set; }
        public string Msg { get; set; }
    }
    public class IS_TINY : Packet
    {
        public byte ReqI { get; set; }
        public TinyType SubT { get; set; }
    }
    public class IS_SMALL : Packet
    {
        public byte ReqI { get; set; }
        public SmallType SubT { get; set; }
    }
    public class IS_PLC : Packet
    {
        public byte UCID { get; set; }
        public CarFlags Cars { get; set; }
    }

    // Sent both ways
    public class IS_BFN : Packet
    {
        public byte ReqI { get; set; }
        public ButtonFunction SubT { get; set; }
        public byte UCID { get; set; }
        public byte ClickID { get; set; }
    }
    public class IS_AXM : Packet
    {
        public byte NumO => (byte)Info.Count;
        public byte UCID { get; set; }
        public ActionFlags PMOAction { get; set; }
        public byte PMOFlags { get; set; }
        public List<ObjectInfo> Info { get; set; } = new List<ObjectInfo>();
    }

    // Sent by the game
    public class IS_VER : Packet
    {
        public string Version { get; set; }
        public string Product { get; set; }
        public int InSimVer { get; set; }
    }
    public class IS_ISM : Packet
    {
        public HostType Host { get; set; }
        public string HName { get; set; }
    }
    public class IS_STA : Packet
    {
        public byte NumP { get; set; }
        public string Track { get; set; }
        public byte Weather { get; set; }
        public byte Wind { get; set; }
    }
    public class IS_NCN : Packet
    {
        public byte UCID { get; set; }
        public string UName { get; set; }
        public string PName { get; set; }
        public bool Admin { get; set; }
        public byte Total { get; set; }
        public bool Remote { get; set; }
    }
    public class IS_CNL : Packet
    {
        public byte UCID { get; set; }
        public LeaveReason Reason { get; set; }
        public byte Total { get; set; }
    }
    public class IS_NPL : Packet
    {
        public byte PLID { get; set; }
        public byte UCID { get; set; }
        public PlayerFlags Flags { get; set; }
        public string PName { get; set; }
        public string Plate { get; set; }
        public string CName { get; set; }
        public string SName { get; set; }
        public Tyres Tyres { get; set; } = new Tyres();
        public byte H_Mass { get; set; }
        public byte H_TRes { get; set; }
        public byte Model { get; set; }
        public PassengerFlags Pass { get; set; }
        public byte NumP { get; set; }
    }
    public class IS_PLL : Packet { public byte PLID { get; set; } }
    public class IS_PLP : Packet { public byte PLID { get; set; } }
    public class IS_CPR : Packet
    {
        public byte UCID { get; set; }
        public string PName { get; set; }
        public string Plate { get; set; }
    }
    public class IS_AXI : Packet
    {
        public byte AXStart { get; set; }
        public byte NumCP { get; set; }
        public int NumO { get; set; }
        public string LName { get; set; }
    }
    public class IS_MSO : Packet
    {
        public byte UCID { get; set; }
        public byte PLID { get; set; }
        public UserType UserType { get; set; }
        public string Msg { get; set; }
    }
    public class IS_BTC : Packet
    {
        public byte UCID { get; set; }
        public byte ClickID { get; set; }
        public ClickFlags CFlags { get; set; }
    }
    public class IS_BTT : Packet
    {
        public byte UCID { get; set; }
        public byte ClickID { get; set; }
        public string Text { get; set; }
    }
    public class IS_MCI : Packet
    {
        public byte NumC => (byte)Info.Count;
        public List<CompCar> Info { get; set; } = new List<CompCar>();
    }
    public class IS_LAP : Packet
    {
        public byte PLID { get; set; }
        public ushort LapsDone { get; set; }
    }
    public class IS_PEN : Packet
    {
        public byte PLID { get; set; }
        public byte NewPen { get; set; }
        public PenaltyReason Reason { get; set; }
    }
    public class IS_PIT : Packet { public byte PLID { get; set; } }
    public class IS_PLA : Packet { public byte PLID { get; set; } }
    public class IS_PSF : Packet { public byte PLID { get; set; } }
    public class IS_CRS : Packet { public byte PLID { get; set; } }
    public class IS_CON : Packet
    {
        public CarContact A { get; set; } = new CarContact();
        public CarContact B { get; set; } = new CarContact();
    }
    public class IS_VTN : Packet
    {
        public byte UCID { get; set; }
        public VoteAction Action { get; set; }
    }
    public class IS_ACR : Packet { }
    public class IS_OBH : Packet { }
    public class IS_SPX : Packet { }
}
