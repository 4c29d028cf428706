/*
 * Holds the state of one connection as public fields with no behaviour of its own, so other code
 * reads and writes them directly and nothing here keeps them consistent. Each new instance starts
 * with the defaults below and its own set of collections.
 */
using System;
namespace EvlaVex
{
	public class clsConnection
	{
		/// <summary>
		/// Msg starts as an empty string, but the other string fields and StrMsg stay null until
		/// assigned, so code that reads them first must handle null.
		/// </summary>
		public string Msg = "";

		public byte UniqueID;

		public string Username;

		public string Playername;

		public bool IsAdmin;

		public bool IsRemote;

		public byte PlayerID;

		//ExtraDridingStudies
		public string DriverSide;//DriverSide;LF|RH|3D[4]
		public string AutoGears;//AutoGears;Disable|Enable[4]
		public string AutoClutch;//AutoClutch;Off|Arc|Hyd[4]
		public string BrakeHelp;//BrakeHelp;Off|MGU|ABS[4]
		public string NumberPlate;//NPL;00[4]Number Plate
		public string CarName;//Car;RB4[4]Car Name
		public string SkinName;//Skin;0PL[4]Skin Name
		public string RearTyres;//Tyre;R3R3[4]Rear Tyres
		public string FrontTyres;//FrontTyre;R3R3[4]Front Tyres
		/// <summary>
		/// AddedMass and IntakeRestriction are bytes and hold only 0 to 255, so a value such as 256
		/// cast down wraps to 0.
		/// </summary>
		public byte AddedMass;//AddedMass;0[4]selected:kg
		public byte IntakeRestriction;//IntakeRestrict;0[4]selected:%
		public byte DriverModel;//Driver;NoDriver[4]
		public bool Passengers;//Passengers;Disable|Enable[4]

		public string DiscoReason;
		public byte ClickID;

		public string BttText;
		public byte LeftRightClick;

		//Position/Speed/Direction
		public int X;
		public int Y;
		public int Z;
		public int Heading;
		public long Direction;
		public long Speed;

		//ChatCommands
		public string[] StrMsg;
		public byte newID = 0;
		public byte oldID = 0;
		public byte InMenu = 0;

		//PositionFacts/PenaltySystem
		#region extern vars
		public string PlaFact;
		public string PenOld;
		public string PenNew;

		public string PenReason;
		public double PsfStime;
		public double ObjHitSpeed;
		public byte ObjHitIndex;

		#endregion

		#region Autocross vars
		public bool AutocrossHelp = false;

		//Autocross Menu
		public byte AutocrossMenu;
		public short AutocrossMultiplier;

		//Autocross Circle
		public short circleX;
		public short circleY;
		public short circleZ;
		public byte circleH;

		//Autocross Circle Object
		public short axmX;
		public short axmY;
		public short axmZ;
		public byte axmH;

		//Autocross Object Movebuttons
		public short objX;
		public short objY;
		public short objZ;
		public byte objH;
		public byte objIndex;
		public byte objFlag;
		public byte objFlagnr;
		#endregion

		#region Patterncreator vars
		//Autocross Object Pattern
		public System.Collections.ArrayList AutocrossObjectsPlayer = new System.Collections.ArrayList();
		public int AutocrossObjectsAdded = 0;

		//Patterncreator
		public System.Collections.ArrayList PatternArrayX = new System.Collections.ArrayList();
		public System.Collections.ArrayList PatternArrayY = new System.Collections.ArrayList();
		public System.Collections.ArrayList PatternArrayZ = new System.Collections.ArrayList();
		public System.Collections.ArrayList PatternArrayH = new System.Collections.ArrayList();
		public System.Collections.ArrayList PatternArrayIndex = new System.Collections.ArrayList();
		public System.Collections.ArrayList PatternArrayFlag = new System.Collections.ArrayList();

		public System.Collections.ArrayList ObjectArrayX = new System.Collections.ArrayList();
		public System.Collections.ArrayList ObjectArrayY = new System.Collections.ArrayList();
		public System.Collections.ArrayList ObjectArrayZ = new System.Collections.ArrayList();
		public System.Collections.ArrayList ObjectArrayH = new System.Collections.ArrayList();
		public System.Collections.ArrayList ObjectArrayIndex = new System.Collections.ArrayList();
		public System.Collections.ArrayList ObjectArrayFlag = new System.Collections.ArrayList();

		//Patterncreator assembly repeat variables
		public short objXindexer = 0;
		public short objYindexer = 5;
		public short objZindexer = 0;
		public byte objHindexer = 0;
		public byte ObjectAlligner = 0;
		public short ObjectW = 0;
		public short ObjectL = 0;
		public byte ObjectsID = 161;
		public byte ObjectsButtonTop = 70;
		public int PatternObjectsAdded = 0;
		public byte Pattern = 0;
		public short Indexer = 10;
		public byte PatternObjectsToAdd = 0;
		public byte SquareSide = 25;
		public byte CircleEdgeSpace = 10;
		public short CircleRadius = 160;
		public byte CircleHeight = 127;
		#endregion
	}
}
