/*
 * Draws and handles the per-connection layout editor submenus and tool buttons over InSim. All
 * state for a connection sits in CNS[ucid], and the drawing and click code agree on one button ID
 * layout. Tabs are 1–7, submenu items start at 11, tools sit at 64–89, and text entry uses 10 and
 * 107. A click handler changes that state, then redraws through UpdateEditorSubmenus,
 * UpdateEditorMenus or AutocrossHud. Redrawing records the ID span it used, so buttons left over
 * from a longer earlier draw can be deleted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using InSimDotNet;
using InSimDotNet.Packets;
using InSimDotNet.ClaViCo;

namespace ClaViCo
{
	partial class ClaViCo
	{
		/// <summary>
		/// Lays out the submenu column for the current EditorMenu and deletes leftover buttons.
		/// AutocrossClicks finds the clicked item by subtracting 11 (or 13 for patterns) from the
		/// button ID, so the drawing order here must stay in step with that arithmetic.
		/// </summary>
		public void UpdateEditorSubmenus(byte ucid)
		{
			// IDs begin at 11 and items stack downward by LEN from TOP 6 in column 176.
			byte ID=11, TOP=6, LEF=176, WID=24, LEN=5; 
			var BSTYLE = ButtonStyles.None;
			byte FSZ = 0;
			var E = CNS[ucid];

			// oldID keeps where the previous draw ended, so the tail can be cleared at the end.
			E.oldID = E.newID;
			
	//ASIGNING MENUS
			if (E.EditorMenu != EDITORMENUS.PATTERNS)
			{   
				foreach (var obj in AUX_OBJECTS)
				{	
					if (obj.TYPE.ToUpper().Contains(E.EditorMenu.ToString()))
					{
						FSZ = 0;
						// The digit after ^ is the text colour, so the selected object index shows
						// as ^7 and the rest as ^0.
						if (E.objI == obj.INDEX)
							FSZ = 7;
						Btn(E.UCID, ID, ButtonStyles.ISB_CLICK | ButtonStyles.ISB_LIGHT, TOP, LEF, WID, LEN, "^" + FSZ + obj.NAME);
						ID++;
						TOP += LEN;
					}
				}

		//HERE IS CHALK / CONES / TYRES COLORS, MARSHALL PARAMETERS
				LEF = 176;
				WID = 24; 
				LEN = 5; 
				switch(E.EditorMenu){
					case EDITORMENUS.CHALK:
						WID = 6;
						// A swatch's position in this array is the value AutocrossClicks stores in
						// objF. For example, with three chalk objects (IDs 11–13), the second
						// swatch is ID 15, giving objF 1.
						string[] COLORS = {"^7", "^1", "^4", "^3"};
						for (byte i=0; i<COLORS.Length; i++){
							BSTYLE = ButtonStyles.ISB_DARK;
							if (i == E.objF)
								BSTYLE = ButtonStyles.ISB_LIGHT;
							Btn(E.UCID, ID, BSTYLE | ButtonStyles.ISB_CLICK, TOP, LEF, WID, LEN, COLORS[i] + AUT_SUBMENU_COLORCHAR);
							ID++;
							LEF += WID;
						}	
						break;
					case EDITORMENUS.TYRES:
						WID = 4; 
						string[] TCOLORS = {"^0", "^7", "^1", "^4", "^2", "^3"};
						for (byte i=0; i<TCOLORS.Length; i++){
							BSTYLE = ButtonStyles.ISB_DARK;
							if (i == E.objF)
								BSTYLE = ButtonStyles.ISB_LIGHT;
							Btn(E.UCID, ID, BSTYLE | ButtonStyles.ISB_CLICK, TOP, LEF, WID, LEN, TCOLORS[i] + AUT_SUBMENU_COLORCHAR);
							ID++;
							LEF += WID;
						}	
						break;
					case EDITORMENUS.MARSHALL:
						// The loop index is cast to INDEXFLAG for the label, so buttons follow
						// enum value order, with underscores shown as spaces.
						for (byte i=0; i<Enum.GetNames(typeof(INDEXFLAG)).Length; i++)
						{
							FSZ = 0;
							BSTYLE = ButtonStyles.ISB_CLICK | ButtonStyles.ISB_LIGHT;
							if ((byte)E.indexF == i){
								FSZ = 7;
							}
							// Indices 0, 6, 7, 8 and 9 switch to the alternate style and ^8 when
							// Startposition, Finish or Checkpoint1–3 return true.
							if (i == 0 && Startposition()){
								BSTYLE = ButtonStyles.ISB_LIGHT | ButtonStyles.ISB_C4 | ButtonStyles.ISB_C2 | ButtonStyles.ISB_C1;
								FSZ = 8;
							}
							if (i == 6 && Finish()){
								BSTYLE = ButtonStyles.ISB_LIGHT | ButtonStyles.ISB_C4 | ButtonStyles.ISB_C2 | ButtonStyles.ISB_C1;
								FSZ = 8;
							}
							if (i == 7 && Checkpoint1()){
								BSTYLE = ButtonStyles.ISB_LIGHT | ButtonStyles.ISB_C4 | ButtonStyles.ISB_C2 | ButtonStyles.ISB_C1;
								FSZ = 8;
							}
							if (i == 8 && Checkpoint2()){
								BSTYLE = ButtonStyles.ISB_LIGHT | ButtonStyles.ISB_C4 | ButtonStyles.ISB_C2 | ButtonStyles.ISB_C1;
								FSZ = 8;
							}
							if (i == 9 && Checkpoint3()){
								BSTYLE = ButtonStyles.ISB_LIGHT | ButtonStyles.ISB_C4 | ButtonStyles.ISB_C2 | ButtonStyles.ISB_C1;
								FSZ = 8;
							}
							Btn(E.UCID, ID, BSTYLE, TOP, LEF, WID, LEN, $"^{FSZ}" + ((INDEXFLAG)i).ToString().Replace("_"," ").ToLower());
							ID++;
							TOP += LEN;
						}
					//Marshall & Index Controls
						//Flags -

						BSTYLE = ButtonStyles.ISB_CLICK | ButtonStyles.ISB_LIGHT;
						FSZ = 0;
						if (E.indexF == INDEXFLAG.START_POSITION){
							BSTYLE = ButtonStyles.ISB_LIGHT | ButtonStyles.ISB_C4 | ButtonStyles.ISB_C2 | ButtonStyles.ISB_C1;
							FSZ = 8;
						}
						// These three buttons follow the flag list. The click handler reads them
						// as offsets 0 (‹), 1 (the radius label, which does nothing) and 2 (›)
						// past 11 plus the flag count.
						Btn(E.UCID, ID, BSTYLE, TOP, 176, 4, LEN, $"^{FSZ}‹");
							ID++;
						Btn(E.UCID, ID, BSTYLE, TOP, 180, 16, LEN, $"^{FSZ}{RadiusToMeters(E.objF, E.indexF)}m");
							ID++;
						//Flags +
						Btn(E.UCID, ID, BSTYLE, TOP, 196, 4, LEN, $"^{FSZ}›");
							ID++;
					break;
					case EDITORMENUS.CONES:
					break;
				}
			}
		//PATTERNS
			else
			{	BSTYLE = ButtonStyles.ISB_CLICK | ButtonStyles.ISB_LIGHT;
				// Add and Del take IDs 11 and 12 and show the AddPattern and DelPattern counts
				// that clicks on them step.
				Btn(E.UCID, ID, BSTYLE, TOP, LEF, WID, LEN, "^2Add ^0x " + E.AddPattern);
					ID++;TOP += LEN;
				Btn(E.UCID, ID, BSTYLE, TOP, LEF, WID, LEN, $"^1Del ^0x " + E.DelPattern);
					ID++;TOP += LEN;

				string[] patterns = Directory.GetFiles(Directory_Patterns);
				if (patterns.Length > 0)
				{
					var Groups = new Dictionary<string, List<string>>();
					foreach (var p in patterns)
					{
						// The group is the file name up to the first underscore.
						string Group = Path.GetFileNameWithoutExtension(p).Split('_')[0];
						var someList = new List<string>();
						
						if (!Groups.ContainsKey(Group)) {
							someList = new List<string>();
							someList.Add(p);
							Groups.Add(Group, someList);
						} else {
							someList = Groups[Group];
							someList.Add(p);
							// The dictionary ends up holding, for each group, a list of all of
							// that group's files.
							Groups[Group] = new List<string>(someList); //New references / fixes bug
						}
					}

					// GroupIndex is the group's position in display order, compared with
					// PatternMenu, which the click handler sets to clickid − 13.
					byte GroupIndex = 0;
					string SelGroup = string.Empty;
					foreach (var Group in Groups.Keys)
					{
						char COL = '0';
						if (E.PatternMenu == GroupIndex)
						{
							COL = '7';
							SelGroup = Group;
						}
						int I = Groups[Group].Count;
						Btn(E.UCID, ID, BSTYLE, TOP, LEF, WID, 5, $"^{COL}{Group}" + " [" + I + "]");
							ID++;	
						TOP += 5;
						GroupIndex++;
					}
					// Only the selected group's files are listed, below a one-unit gap with
					// shorter buttons. If PatternMenu is past the last group, SelGroup stays empty
					// and no files are listed.
					TOP++;
					LEN = 4;
					foreach (var Group in Groups.Keys)
					{
						foreach (var p in Groups[Group])
						{	
							if (Group == SelGroup){

								string NAM = Path.GetFileNameWithoutExtension(p).Split('_')[1];
								FSZ = 8;
								BSTYLE = ButtonStyles.ISB_DARK;
								// A file button is lit when its ID matches the last clicked ID.
								if(E.ClickID==ID)
								{
									FSZ = 7;
									BSTYLE = ButtonStyles.ISB_LIGHT;
								}

								// The count shown is the file's line count, one object per line.
								Btn(E.UCID, ID, ButtonStyles.ISB_CLICK | BSTYLE, TOP, LEF, WID, LEN, $"^{FSZ}{NAM} ({File.ReadAllLines(p).Length})");
									ID++;	
								TOP += LEN;
							}
						}
					}
				}
			}	
			// Deletes IDs from the new end up to the old end. For example, a previous draw ending
			// at 30 and this one at 20 removes 20–30; the loop does nothing when the new draw is
			// longer.
			E.newID = ID;
			for (byte i = E.newID; i <= E.oldID; i++)
				Bfn(E.UCID, i);
		}

		/// <summary>
		/// Resolves both paths to full form and compares the file's parent directory with the
		/// layouts folder, ignoring case and trailing separators. A typed name containing a
		/// separator lands in a subfolder and is refused.
		/// </summary>
		private static bool IsInLayoutsFolder(string path)
		{
			string folder = Path.GetFullPath(Directory_Layouts).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			return string.Equals(Path.GetDirectoryName(Path.GetFullPath(path)), folder, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Draws text-entry button 10 showing the current object total against the limit. Typing
		/// into it reaches case 10 of AutocrossBttClicks, which saves a layout.
		/// </summary>
		public void UpdateTotalObjectsButton(byte ucid) 
		{ 
			var E = CNS[ucid];	
			Btt(E.UCID, 10, 20, "Enter a name for your layout then click OK.", InSimDotNet.Packets.ButtonStyles.ISB_CLICK | InSimDotNet.Packets.ButtonStyles.ISB_LIGHT, 0, 40, 20, 5, "^0" + GetAllObjectsTotal() + "/" + GetObjectsLimit()); 
		}

		
		/// <summary>
		/// Dispatches by ID range: below 10 for tabs, 10–49 for the active submenu, and 50 or more
		/// for tool buttons. Any exception is logged by method name, which also skips the final HUD
		/// refresh.
		/// </summary>
		public void AutocrossClicks(byte ucid, byte clickid)
		{	try{
			var E = CNS[ucid];

			if (clickid < 10)
			{
				switch (clickid)
				{
					// Tab buttons 1–7 select EDITORMENUS value clickid − 1 and reset the flag
					// state.
					case 1:case 2:case 3:case 4:case 5:case 6:case 7:
						E.objF = 0;
						E.indexF = INDEXFLAG.START_POSITION;
						E.EditorMenu = (EDITORMENUS) (clickid - 1);
						break;
				}

				// This runs on any click below 10 while Marshall is current, including the tab
				// click that selected it.
				if (E.EditorMenu == EDITORMENUS.MARSHALL)//Set object choice 128 as default only if we choose Marshall menu
				{
					E.objI = 0;
					E.objF = 128;
				}

				UpdateEditorMenus(E.UCID);
			}
		
			else
			{
				if (clickid < 50)
				{
					switch (E.EditorMenu)
					{				
						case EDITORMENUS.PATTERNS:
											switch (clickid){
													// Left click raises AddPattern by 5 up to 30, and
													// right click lowers it by 5 but never to 0. Case 12
													// does the same for DelPattern.
													case 11:
												/*RADD +/- or L_CLick +5 / R_CLick -5	*/if(!E.RightClick){if(E.AddPattern+5<=30){E.AddPattern+=5;}}else{if(E.AddPattern-5>0){E.AddPattern-=5;}}break;
													case 12:
												/*RDEL +/- or L_CLick +5 / R_CLick -5	*/if(!E.RightClick){if(E.DelPattern+5<=30){E.DelPattern+=5;}}else{if(E.DelPattern-5>0){E.DelPattern-=5;}}break;
													default:
															// The folder is re-read and groups are collected by
															// first appearance, matching the order used for
															// drawing.
															string[] patterns = Directory.GetFiles(Directory_Patterns);
															if (patterns.Length > 0)
															{
																var Groups = new List<string>();
																foreach (var p in patterns)
																{
																	string Group = Path.GetFileNameWithoutExtension(p).Split('_')[0];
																	
																	if (!Groups.Contains(Group)) {
																		Groups.Add(Group);
																	}
																}

																// For example, with two groups, IDs 13–14 are groups
																// and 15 onward are files. Click 16 gives C = 3, so
																// the file index is 16 − (12 + 2 + 1) = 1, the
																// second file of the selected group.
																byte C = (byte)(clickid - 13);
																if (C < Groups.Count){
																	E.PatternMenu = C;
																}
																else
																{
																	var PatternsInGroup = new List<string>();
																	foreach (var p in patterns)
																	{
																		if(Path.GetFileNameWithoutExtension(p).StartsWith(Groups.ElementAt(E.PatternMenu) + "_"))
																			PatternsInGroup.Add(p);
																	}
																	string pattern = PatternsInGroup[clickid - (12 + Groups.Count + 1)];
																	E.PatternName = Path.GetFileNameWithoutExtension(pattern).Split('_')[1];
																	// The loaded pattern replaces any previous one.
																	E.PatternOri.Info.Clear();
																	//Gets patterns values..
																	string[] allLines = File.ReadLines(pattern).ToArray();
																	for (byte o_i=0; o_i<allLines.Length; o_i++){ //# -- Loop through all lines present in the txt
																		// Each field is read from the first occurrence of
																		// its letter up to the next space, so "X120 Y-40 …"
																		// gives X = 120. This is the format written by
																		// layout saving.
																		short X = (short)Convert.ToInt32(allLines[o_i].Substring(allLines[o_i].IndexOf('X')).Trim('X').Split(' ')[0]);
																		short Y = (short)Convert.ToInt32(allLines[o_i].Substring(allLines[o_i].IndexOf('Y')).Trim('Y').Split(' ')[0]);
																		short Z = (short)Convert.ToInt32(allLines[o_i].Substring(allLines[o_i].IndexOf('Z')).Trim('Z').Split(' ')[0]);
																		byte H = (byte)Convert.ToInt32(allLines[o_i].Substring(allLines[o_i].IndexOf('H')).Trim('H').Split(' ')[0]);
																		byte i_i = (byte)Convert.ToInt32(allLines[o_i].Substring(allLines[o_i].IndexOf('I')).Trim('I').Split(' ')[0]);
																		byte F = (byte)Convert.ToInt32(allLines[o_i].Substring(allLines[o_i].IndexOf('F')).Trim('F').Split(' ')[0]);

																		E.PatternOri.Info.Add(new ObjectInfo
																		{
																			X = X,
																			Y = Y,
																			Zchar = Z,
																			Heading = H,
																			Index = i_i,
																			Flags = F
																		});	
																	}
																}
															}
														break;
													}
													break;

						case EDITORMENUS.CHALK:
						case EDITORMENUS.CONES:
						case EDITORMENUS.TYRES:
						case EDITORMENUS.MARKERS:
						case EDITORMENUS.OBJECTS:
							// Rebuilds the same filtered object list used for drawing, so offsets
							// match the buttons.
							var OBJECT_CHOICE = new List<OBJECT>(); 
							foreach (var obj in AUX_OBJECTS) //Loop through all objects to search for the menu type
							{
								if (obj.TYPE.ToUpper().Contains(E.EditorMenu.ToString().ToUpper())){
									OBJECT_CHOICE.Add(obj);
								}
							}

							//Structure to change object or colors by indexer
							int CL = clickid - 11; 
							// Offsets inside the object list select an object. Offsets past it are
							// colour swatches, but only Chalk and Tyres store them.
							if (CL < OBJECT_CHOICE.Count){
								E.objI = OBJECT_CHOICE[CL].INDEX;
							}
							else{
								switch (E.EditorMenu)
								{
									case EDITORMENUS.CHALK:
									case EDITORMENUS.TYRES:
										E.objF = (byte)(CL-OBJECT_CHOICE.Count);
									break;
								}
							}
							
							// Width and length are refreshed from the selected object on every
							// click in these menus.
							E.ObjectW = GetObjectWidth(E.objI);
							E.ObjectL = GetObjectLength(E.objI);

						break;
						case EDITORMENUS.MARSHALL:
							int MX = clickid - 11;
							if( Enum.IsDefined( typeof(INDEXFLAG), MX))	
							{
								E.indexF = (INDEXFLAG) clickid - 11;
								// Start, finish and checkpoint flags use object index 0, the other
								// flags use 255, and objF is reset to the flag's starting value.
								switch(E.indexF)
								{
									case INDEXFLAG.START_POSITION:
										E.objI = 0;
										break;
									case INDEXFLAG.ROUTE_CHECKER:
									case INDEXFLAG.INVISIBLE:
									case INDEXFLAG.MARSHALL:
									case INDEXFLAG.POINT_LEFT:
									case INDEXFLAG.POINT_RIGHT:
										E.objI = 255;
										break;
									case INDEXFLAG.FINISH_LINE: // HERE INITIAL VALUE FOR START/FINISH IS 0, IN CASE 1,2 AND 3 SEEMS TO REACT ALRIGHT..
									case INDEXFLAG.CHECKPOINT1:
									case INDEXFLAG.CHECKPOINT2:
									case INDEXFLAG.CHECKPOINT3:
										E.objI = 0;	
										break;
								}
								E.objF = GetStartFlagValue(E.indexF);
							}
						// a is the number of flags, so the step controls sit at IDs 11 + a to 13 +
						// a.
						Byte a = (byte)System.Enum.GetNames(typeof(INDEXFLAG)).Length;
							if (MX >= (a))
							{
								int CLN = clickid-(11+a);

								// Steps are 4, or 16 on right click. For example, a route checker
								// at objF 8 ignores a right-click ‹ (8 − 16 < 4), while a left
								// click brings it to 4.
								byte MULTIPLERF = 4;
								if(E.RightClick)
									MULTIPLERF = 16;

								switch(CLN){
									case 0: /*◄►*/
										switch(E.indexF)
										{
											/*route checker*/case INDEXFLAG.ROUTE_CHECKER:if(E.objF - MULTIPLERF >= 4)E.objF -= MULTIPLERF;break;
											case INDEXFLAG.INVISIBLE:
											case INDEXFLAG.MARSHALL:
											case INDEXFLAG.POINT_LEFT:
											case INDEXFLAG.POINT_RIGHT:
												if(E.objF - MULTIPLERF >= 128)E.objF -= MULTIPLERF;break;
											case INDEXFLAG.FINISH_LINE:
											case INDEXFLAG.CHECKPOINT1:
											case INDEXFLAG.CHECKPOINT2:
											case INDEXFLAG.CHECKPOINT3:if(E.objF - MULTIPLERF >= 132)E.objF -= MULTIPLERF;break;
										}
										break;
									case 1:/*Num*/break;
									case 2:
										switch(E.indexF)
										{
											/*route checker*/case INDEXFLAG.ROUTE_CHECKER:if(E.objF + MULTIPLERF <= 124)E.objF += MULTIPLERF;break;
											case INDEXFLAG.INVISIBLE:
											case INDEXFLAG.MARSHALL:
											case INDEXFLAG.POINT_LEFT:
											case INDEXFLAG.POINT_RIGHT:
												if(E.objF + MULTIPLERF <= 255)E.objF += MULTIPLERF;break;
											case INDEXFLAG.FINISH_LINE:
											case INDEXFLAG.CHECKPOINT1:
											case INDEXFLAG.CHECKPOINT2:
											case INDEXFLAG.CHECKPOINT3:if(E.objF + MULTIPLERF <= 255)E.objF += MULTIPLERF;break;
										}
										break;
								}
							}
							
							//THIS PART OF CODE IS IMPORTANT FOR OBJECT SIZING
							switch(E.indexF)
							{
								// Round markers get a square footprint of radius × 16 plus one to
								// centre it. Finish and checkpoints take width from the radius and
								// a fixed length of 32.
								case INDEXFLAG.ROUTE_CHECKER:
								case INDEXFLAG.INVISIBLE:
								case INDEXFLAG.MARSHALL:
								case INDEXFLAG.POINT_LEFT:
								case INDEXFLAG.POINT_RIGHT:
									E.ObjectW = (short)(RadiusToMeters(E.objF, E.indexF) * 16);E.ObjectW++; //centered
									E.ObjectL = (short)(RadiusToMeters(E.objF, E.indexF) * 16);E.ObjectL++;

									break;
								case INDEXFLAG.FINISH_LINE:
								case INDEXFLAG.CHECKPOINT1:
								case INDEXFLAG.CHECKPOINT2:
								case INDEXFLAG.CHECKPOINT3:
									E.ObjectW = (short)(RadiusToMeters(E.objF, E.indexF) * 16);
									E.ObjectL = 32;
									break;
							}
							
							break;
					}
				
					UpdateEditorSubmenus(E.UCID);
				}
				else
				{
					switch (clickid)
					{
						// IDs 65–70 pick entries 0–5 of GetMultiplier(), and right click
						// multiplies the choice by 100.
						case 65:case 66:case 67:case 68:case 69:case 70: //Multiplier Clicks
							//OBJECT FACTORS (1s | 10s | 100s)
							E.AutocrossMultiplier = GetMultiplier()[clickid - 65];
							if (E.RightClick)
								E.AutocrossMultiplier = (short) (E.AutocrossMultiplier * 100);
							break;
						
						case 82:case 83:case 84:case 85: //Aligner in the Boundarys Orientation bottom of xMenu
							// The four aligner buttons store values 1–4.
							E.ObjectAlligner = (byte) (clickid - 81);
							break;
						case 73:
							// Holding Shift or Ctrl selects mode 1 instead of 0.
							if (!E.ShiftClick && !E.CtrlClick)
								ModifyAltitude(E.UCID, 0);
							else
								ModifyAltitude(E.UCID, 1);	
							break;
						case 75:
							if (!E.ShiftClick && !E.CtrlClick)
								ModifyHeading(E.UCID, 0);
							else
								ModifyHeading(E.UCID, 1);	
							break;
						// The four move buttons pass directions 1–4.
						case 78:case 79:case 80:case 81: //Move objects
							if (!E.ShiftClick && !E.CtrlClick)
								MoveObjects(E.UCID, (byte) (clickid - 77), 0);
							else
								MoveObjects(E.UCID, (byte) (clickid - 77), 1);
							break;
						case 86: //Close
							CloseEditor(E.UCID);
							break;
						case 87: //Import
							E.Import = E.Import.InvertBool();
							break;
						case 88: //Delete
							// Left click deletes one object, and right click deletes DelPattern
							// objects.
							if (!E.RightClick)
								DelObjects(E.UCID, 1);
							else
								DelObjects(E.UCID, E.DelPattern);
							break;
						case 89: //Place Object(s) (+Shift or Right), replace object (+Ctrl)
							// An object index and flag both at 0 count as nothing selected.
							if(E.objI == 0 && E.objF == 0){
								Mtc(E.UCID, $"No object type is selected");
								break;
							}

							// A plain click adds one object, a right click adds AddPattern
							// objects, and Shift or Ctrl places the loaded pattern in mode 1.
							int ADDP = 0; byte MODE=0;
							if (!E.RightClick && !E.ShiftClick && !E.CtrlClick){
								ADDP = 1; MODE = 0;
							}
							else if (E.RightClick && !E.ShiftClick && !E.CtrlClick){
								ADDP = E.AddPattern; MODE = 0;
							}
							else if (E.ShiftClick || E.CtrlClick){
								ADDP = E.PatternOri.Info.Count; MODE = 1;
							}
							if (CanAdd(E.UCID,ADDP,MODE)) //Before Single || Pattern add...
								AddObjects(E.UCID, ADDP ,MODE);
							
							break;
						case 74: //vectorZ u/d
							// The Z offset moves by 1, or by 4 with Shift, and right click
							// subtracts.
							sbyte IZZ = 1;
							if (E.ShiftClick)
								IZZ = 4;
							if (!E.RightClick)
								E.objZindexer += IZZ;
							else
								E.objZindexer -= IZZ;
							break;
						case 76: //direction o/d
							byte HIZZ = 1;
							if (E.ShiftClick)
								HIZZ = 4;
							if (!E.RightClick)
								E.objHindexer += HIZZ;
							else
								E.objHindexer -= HIZZ;
							break;
					}
				}
			}
				
			AutocrossHud(E.UCID);
		}catch{LogError(System.Reflection.MethodBase.GetCurrentMethod().Name);}
		}

	
		/// <summary>
		/// Applies the text typed into an entry button, chosen by the last clicked ID. There is no
		/// catch here, so text that short.Parse rejects throws out of this method.
		/// </summary>
		public void AutocrossBttClicks(byte ucid)
		{
			var E = CNS[ucid];

			switch(E.ClickID)
			{	
				case 64:
					E.AutocrossMultiplier = short.Parse(E.BttText);
					AutocrossHud(E.UCID);
					break;
				case 71:
					E.ObjectW = short.Parse(E.BttText);
					AutocrossHud(E.UCID);
					break;
				case 72:
					E.ObjectL = short.Parse(E.BttText);
					AutocrossHud(E.UCID);
					break;
				
				case 10:

					// The file name joins the short track name with the typed text after colour
					// codes are stripped.
					var FileName = Directory_Layouts + "/" + Methods.TrackNameShort(SEP.TRACKNAME) + "_" + E.BttText.TrimColors() + ".txt";
					if (!IsInLayoutsFolder(FileName))
					{
						Mtc(E.UCID, $"Operation not allowed");
					}
					else if (!File.Exists(FileName))
					{
						// Writes one line per object in the X Y Z H I F form that the pattern
						// loader parses. The earlier File.Exists check keeps an existing layout
						// from being overwritten.
						using (var FileNameTxt = File.CreateText(FileName))
							for (int no=0; no < E.Objects.Info.Count; no++)
								FileNameTxt.WriteLine("X" + E.Objects.Info[no].X + " Y" + E.Objects.Info[no].Y + " Z" + E.Objects.Info[no].Zchar
								 + " H" + E.Objects.Info[no].Heading + " I" + E.Objects.Info[no].Index + " F" + E.Objects.Info[no].Flags);

						// Refreshes the layout list so the new file appears.
						Layouts(E.UCID, 0);
						Mtc(E.UCID, $"Your layout ^3{E.BttText} ^8was saved to database (^3{E.Objects.Info.Count} ^8objects)");
					}
					else{
						Mtc(E.UCID, "Error. The ^3" + E.BttText + " ^8layout already exists. Try a different layoutname.");
					}
					
					break;
				case 107:
					
					// The old name comes from the selected layout and the new one from the raw
					// typed text, without the colour stripping that saving applies.
					string OLD = Directory_Layouts + "/" + Methods.TrackNameShort(SEP.TRACKNAME) + "_" + E.SelectedLayout + ".txt";
					string NEW = Directory_Layouts + "/" + Methods.TrackNameShort(SEP.TRACKNAME) + "_" + E.BttText + ".txt";

					// Both paths must stay in the layouts folder, the source must exist and the
					// target must not.
					if(IsInLayoutsFolder(OLD) && IsInLayoutsFolder(NEW) && File.Exists(OLD) && !File.Exists(NEW))
						{
						File.Move(OLD, NEW);

						Layouts(ucid, 0);
						Mtc(E.UCID, "Layout was renamed to: ^7" + E.BttText);
						}else{Mtc(E.UCID, $"Operation not allowed");}

					break;
			}
		}
	}
}
