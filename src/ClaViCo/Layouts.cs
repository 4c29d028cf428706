/*
 * Shows each connection a button panel that lists the current track's layout files and loads or
 * removes their objects. Layouts reads the matching files, acts on the clicked button and redraws
 * the panel. LoadLayout and RemoveLayout fill the shared AUP.LAYOUT state with an add or delete
 * action and call ImportObjectsFromFile, which parses the file into objects and starts
 * LoadRemoveLayout. LoadRemoveLayout sends one batch per call and keeps its progress in
 * AUP.LAYOUT.INDEX. When every object has been sent it updates AUP.LAYOUTSLOADED and redraws every
 * open panel. While AUP.LAYOUT.ACTION is nonzero, Layouts refuses management clicks.
 */
namespace ClaViCo
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;

	using InSimDotNet;
	using InSimDotNet.Packets;

	/// <summary>
	/// ClaViCo Class
	/// </summary>
	internal partial class ClaViCo
	{
		/// <summary>
		/// Layouts Button Extension
		/// </summary>
		/// <param name="clickid">clickid.</param>
		/// <param name="ucid">Connection id.</param>
		public void Layouts(byte ucid, byte clickid)
		{
			try
			{
				// Connection instance
				// --------------------------------------------------
				Data Conn = CNS[ucid];

				// Default setup
				// --------------------------------------------------
				byte clickID = 100;
				// List rows start at top 63 and each row is btnH (6) high, so 20 rows reach 63 +
				// 120 = 183, inside the background of 33 + 153.
				byte topBTN = 63;
				const byte btnH = 6;
				byte colour = 0;
				ButtonStyles flag = default(ButtonStyles);
				// Each entry is { name without the track prefix, line count, short date string },
				// and the later sorting and drawing index into it by those positions.
				var dirPlusNames = new List<string[]>();

				// Files are sorted by full path, so the "name" view is simply this alphabetical
				// order.
				foreach (var dir in System.IO.Directory.GetFiles(Directory_Layouts).OrderBy(f => f))
				{
					if (Path.GetFileNameWithoutExtension(dir).StartsWith(InSimDotNet.ClaViCo.Methods.TrackNameShort(SEP.TRACKNAME)))
					{
						// Only the "<track>_" prefix is stripped, so a file for track T named
						// "T_oval.txt" is listed as "oval", the same name LoadLayout and
						// RemoveLayout use to rebuild the path.
						string name =
							Path.GetFileNameWithoutExtension(dir).Replace(
								InSimDotNet.ClaViCo.Methods.TrackNameShort(SEP.TRACKNAME) + "_", "");
						// The object count is the raw line count, one object per line, as
						// ImportObjectsFromFile reads them.
						string count = FileCountLines(dir).ToString();
						string date = File.GetLastWriteTime(dir).ToShortDateString();
						dirPlusNames.Add(new string[] { name, count, date });
					}
				}

				// LFS Connection Buttons
				// --------------------------------------------------
				byte height = (byte)((dirPlusNames.Count * btnH) + 33);
				// The panel grows 6 units per layout and stops at 20 rows (20 * 6 + 33 = 153); the
				// scroller shows any layouts beyond that.
				if (dirPlusNames.Count > 20)
				{
					height = (byte)((20 * btnH) + 33);
				}

				// Background
				Btn(
					Conn.UCID,
					clickID,
					ButtonStyles.ISB_LIGHT,
					33,
					58,
					84,
					height,
					"");
				// Fixed buttons use click ids 100 background, 101 exit, 102 header, 103 to 105 the
				// three sort headers, 106 remove, 107 rename, 108 delete and 109 load, which the
				// switch below and the exit check rely on.
				clickID++;

				// Exit
				Btn(
					Conn.UCID,
					clickID,
					ButtonStyles.ISB_CLICK | ButtonStyles.ISB_LIGHT,
					35,
					135,
					5,
					5,
					"^1^S¡Á");
				clickID++;

				// Header
				Btn(Conn.UCID, clickID, 0, 35, 58, 84, 8, "^7Layouts");
				clickID++;

				// Management
				// --------------------------------------------------
				if (AUP.LAYOUT.ACTION == 0)
				{
					// Scroll step is 1, 5 with a right click, or 10 with shift or ctrl, which
					// overrides the right-click value.
					byte scrolling = 1;
					if (Conn.RightClick)
					{
						scrolling = 5;
					}
					if (Conn.ShiftClick || Conn.CtrlClick)
					{
						scrolling = 10;
					}

					switch (clickid)
					{
						case 103:
						case 104:
						case 105:
							// Sort headers 103, 104 and 105 map to SubMenu 0 (name), 1 (objects)
							// and 2 (date).
							Conn.SubMenu = (byte)(clickid - 103);
							break;
						case 106:
							RemoveLayout(Conn.UCID, Conn.SelectedLayout);
							break;
						case 108:
							var path = Directory_Layouts + "/" + InSimDotNet.ClaViCo.Methods.TrackNameShort(SEP.TRACKNAME) + "_"
							           + Conn.SelectedLayout + ".txt";
							File.Delete(path);
							// Clears the whole id range 100 to 239, then the recursive call
							// redraws the panel without the deleted file.
							for (byte i = 100; i < 240; i++)
							{
								Bfn(Conn.UCID, i);
							}
							dirPlusNames.Remove(
								dirPlusNames.SingleOrDefault(t => t[0] == Conn.SelectedLayout));
							Layouts(Conn.UCID, 0);
							break;
						case 109:
							LoadLayout(Conn.UCID, Conn.SelectedLayout);
							break;
						// The scroller is drawn starting at click id 110 because ids 100 to 109
						// are already taken, so 110 and 112 are its buttons; ScrollerClick
						// receives true only for 112.
						case 110:
						case 112:
							if (dirPlusNames.Count > 20)
							{
								Conn.LayoutScroller = ScrollerClick(
									Conn.UCID,
									clickid == 112,
									Conn.LayoutScroller,
									scrolling,
									20,
									dirPlusNames.Count);
							}
							break;
					}
				}
				else
				{
					Mtc(Conn.UCID, "^8System busy please wait");
				}

				// Select: Sort By
				colour = 0;
				// The active sort header is drawn in colour 7, the others in colour 0.
				if (Conn.SubMenu == 0)
				{
					colour = 7;
				}

				Btn(
					Conn.UCID,
					clickID,
					ButtonStyles.ISB_CLICK | ButtonStyles.ISB_LIGHT,
					55,
					60,
					48,
					btnH,
					"^" + colour + "name (" + dirPlusNames.Count + ")");
				clickID++;

				colour = 0;
				if (Conn.SubMenu == 1)
				{
					colour = 7;
				}

				Btn(
					Conn.UCID,
					clickID,
					ButtonStyles.ISB_CLICK | ButtonStyles.ISB_LIGHT,
					55,
					108,
					11,
					btnH,
					"^" + colour + "objects");
				clickID++;

				colour = 0;
				if (Conn.SubMenu == 2)
				{
					colour = 7;
				}

				Btn(
					Conn.UCID,
					clickID,
					ButtonStyles.ISB_CLICK | ButtonStyles.ISB_LIGHT,
					55,
					119,
					21,
					btnH,
					"^" + colour + "date");
				clickID++;

				// Select BTN
				Btn(
					Conn.UCID,
					clickID,
					ButtonStyles.ISB_C1 | ButtonStyles.ISB_C4 | ButtonStyles.ISB_CLICK | ButtonStyles.ISB_LIGHT,
					45,
					65,
					20,
					8,
					"remove");
				clickID++;

				// The rename button opens a text box of up to 127 characters with the given
				// caption.
				Btt(
					Conn.UCID,
					clickID,
					127,
					"Enter new name for selected layout",
					ButtonStyles.ISB_CLICK | ButtonStyles.ISB_LIGHT,
					45,
					87,
					26,
					4,
					"^0Rename");
				clickID++;

				Btn(
					Conn.UCID,
					clickID,
					ButtonStyles.ISB_CLICK | ButtonStyles.ISB_LIGHT,
					49,
					87,
					26,
					4,
					"^0Delete");
				clickID++;

				Btn(
					Conn.UCID,
					clickID,
					ButtonStyles.ISB_C4 | ButtonStyles.ISB_CLICK | ButtonStyles.ISB_LIGHT,
					45,
					115,
					20,
					8,
					"load");
				clickID++;

				// Scroller
				byte btnScrollerExtra = 0;
				bool scroll = dirPlusNames.Count > 20;
				if (scroll)
				{
					// Clamps the offset so a full page of 20 remains: with 25 layouts and a stored
					// offset of 8 it becomes 5, showing rows 5 to 24.
					Conn.LayoutScroller = Math.Min(Conn.LayoutScroller, dirPlusNames.Count - 20);
					const byte top = 63;
					const byte left = 137;
					clickID +=
						GetScroller(
							Conn.UCID,
							clickID,
							top,
							left,
							20,
							btnH,
							Conn.LayoutScroller,
							dirPlusNames.Count);
				}

				// Sort files
				List<string[]> sortedFiles = new List<string[]>();
				Dictionary<int, int> dicCount = new Dictionary<int, int>();
				Dictionary<int, DateTime> dicDate = new Dictionary<int, DateTime>();

				// Count and date sorts map each original index to its value and order the pairs
				// descending. OrderByDescending is stable, so ties keep file-name order.
				switch (Conn.SubMenu)
				{
					case 0:
						sortedFiles = dirPlusNames;
						break;
					case 1:
						for (int i = 0; i < dirPlusNames.Count; i++)
						{
							dicCount.Add(i, int.Parse(dirPlusNames[i][1]));
						}
						var sortedCount = dicCount.OrderByDescending(p => p.Value);
						foreach (KeyValuePair<int, int> pair in sortedCount)
						{
							sortedFiles.Add(dirPlusNames.ElementAt(pair.Key));
						}
						break;
					case 2:
						for (int i = 0; i < dirPlusNames.Count; i++)
						{
							// The date is parsed back from its short date string, so it sorts by
							// day only and files from the same day keep name order.
							dicDate.Add(i, DateTime.Parse(dirPlusNames[i][2]));
						}
						var sortedDate = dicDate.OrderByDescending(p2 => p2.Value);
						foreach (KeyValuePair<int, DateTime> pair in sortedDate)
						{
							sortedFiles.Add(dirPlusNames.ElementAt(pair.Key));
						}
						break;
				}

				// Display count
				int countdown = 0;
				// Row i is drawn from sortedFiles, which holds every entry in all three sort
				// modes, so countup is never past its end.
				int countup = 0;
				if (scroll)
				{
					countdown = Conn.LayoutScroller;
					countup = Conn.LayoutScroller + 20;
				}
				else
				{
					countdown = 0;
					countup = dirPlusNames.Count;
				}

				for (int i = countdown; i < countup; i++)
				{
					string name = sortedFiles[i][0];
					string count = sortedFiles[i][1];
					string date = sortedFiles[i][2];

					colour = 0;
					flag = ButtonStyles.ISB_CLICK | ButtonStyles.ISB_LIGHT;
					// A layout that would push the total object count past AUT_OBJECTS_MAX is
					// greyed and drawn without ISB_CLICK.
					if (AUT_OBJECTS_MAX < int.Parse(count) + GetAllObjectsTotal())
					{
						colour = 8;
						flag = ButtonStyles.ISB_C1 | ButtonStyles.ISB_C2 | ButtonStyles.ISB_C4 | ButtonStyles.ISB_LIGHT;
					}

					// Checked after the limit test, so a loaded layout stays clickable, grey, and
					// can be selected for removal.
					if (AUP.LAYOUTSLOADED.Contains(name))
					{
						colour = 8;
						flag = ButtonStyles.ISB_C2 | ButtonStyles.ISB_C4 | ButtonStyles.ISB_CLICK | ButtonStyles.ISB_LIGHT;
					}

					// Each row uses three consecutive click ids (name, count, date), and a click
					// on any of them selects the row.
					if (clickID == clickid || (clickID + 1) == clickid
					    || (clickID + 2) == clickid)
					{
						if (AUP.LAYOUT.ACTION == 0)
						{
							colour = 7;
							Conn.SelectedLayout = name;
							// A double click loads the layout and a double right-click removes it.
							// A single click only selects it.
							if (Conn.DoubleClick && !Conn.RightClick)
							{
								LoadLayout(Conn.UCID, Conn.SelectedLayout);
							}
							else if (Conn.DoubleClick && Conn.RightClick)
							{
								RemoveLayout(Conn.UCID, Conn.SelectedLayout);
							}
						}
						else
						{
							Mtc(Conn.UCID, "^8System busy please wait");
						}
					}

					Btn(
						Conn.UCID,
						clickID,
						flag,
						topBTN,
						60,
						48,
						btnH,
						"^" + colour + name);
					clickID++;

					Btn(
						Conn.UCID,
						clickID,
						flag,
						topBTN,
						108,
						11,
						btnH,
						"^" + colour + count);
					clickID++;

					// The date column is 21 wide without a scroller and 18 with one, so it ends at
					// 119 + 18 = 137, where the scroller starts.
					btnScrollerExtra = 21;
					if (scroll)
					{
						btnScrollerExtra = 18;
					}

					Btn(
						Conn.UCID,
						clickID,
						flag,
						topBTN,
						119,
						btnScrollerExtra,
						btnH,
						"^" + colour + date);
					clickID++;

					topBTN += btnH;
				}

				// Layout status
				Conn.Layouts = true;

				// The exit button (101) is handled last: the panel is drawn and then every id from
				// 100 to 239 is cleared, and the flag is reset so LoadRemoveLayout no longer
				// refreshes this connection.
				if (clickid == 101)
				{
					for (byte i = 100; i < 240; i++)
					{
						Bfn(Conn.UCID, i);
					}
					Conn.Layouts = false;
				}
			}
			catch
			{
				LogError(System.Reflection.MethodBase.GetCurrentMethod().Name);
			}
		}

		/// <summary>
		/// Load layout.
		/// </summary>
		/// <param name="ucid">Connection id.</param>
		/// <param name="layout">Layout to load.</param>
		private void LoadLayout(byte ucid, string layout)
		{
			try
			{
				Data Conn = CNS[ucid];

				// Loading requires that the layout is not already in AUP.LAYOUTSLOADED and that
				// its file exists.
				if (!AUP.LAYOUTSLOADED.Contains(layout))
				{
					string file = Directory_Layouts + "/" + InSimDotNet.ClaViCo.Methods.TrackNameShort(SEP.TRACKNAME) + "_" + layout + ".txt";
					if (File.Exists(file))
					{
						// ACTION 1 means add. INDEX restarts at 0 so LoadRemoveLayout sends the
						// new object list from its first entry.
						AUP.LAYOUT.ACTION = 1;
						AUP.LAYOUT.DIRECTORY = file;
						AUP.LAYOUT.NAME = layout;
						AUP.LAYOUT.INDEX = 0;
						AUP.LAYOUT.OBJECTS = new IS_AXM();
						AUP.LAYOUT.OBJECTS.PMOAction = ActionFlags.PMO_ADD_OBJECTS;
						ImportObjectsFromFile(AUP.LAYOUT.DIRECTORY);
					}
					else
					{
						Mtc(Conn.UCID, "^8Layout not found.");
					}
				}
				else
				{
					Mtc(Conn.UCID, "^8Not possible, layout already loaded");
				}
			}
			catch
			{
				LogError(System.Reflection.MethodBase.GetCurrentMethod().Name);
			}
		}

		/// <summary>
		/// Remove layout.
		/// </summary>
		/// <param name="ucid">Connection id.</param>
		/// <param name="layout">Layout to remove.</param>
		private void RemoveLayout(byte ucid, string layout)
		{
			try
			{
				Data Conn = CNS[ucid];

				// The mirror of LoadLayout: the layout must already be loaded, and ACTION 2 makes
				// LoadRemoveLayout send delete packets for the same objects read from the file.
				if (AUP.LAYOUTSLOADED.Contains(layout))
				{
					string file = Directory_Layouts + "/" + InSimDotNet.ClaViCo.Methods.TrackNameShort(SEP.TRACKNAME) + "_" + layout + ".txt";
					if (File.Exists(file))
					{
						AUP.LAYOUT.ACTION = 2;
						AUP.LAYOUT.DIRECTORY = file;
						AUP.LAYOUT.NAME = layout;
						AUP.LAYOUT.INDEX = 0;
						AUP.LAYOUT.OBJECTS = new IS_AXM();
						AUP.LAYOUT.OBJECTS.PMOAction = ActionFlags.PMO_DEL_OBJECTS;
						ImportObjectsFromFile(AUP.LAYOUT.DIRECTORY);
					}
					else
					{
						Mtc(Conn.UCID, "^8Layout not found.");
					}
				}
				else
				{
					Mtc(Conn.UCID, "^8Not possible, layout not loaded");
				}
			}
			catch
			{
				LogError(System.Reflection.MethodBase.GetCurrentMethod().Name);
			}
		}

		/// <summary>
		/// Import objects from file.
		/// </summary>
		/// <param name="dir">Directory.</param>
		private void ImportObjectsFromFile(string dir)
		{
			try
			{
				if (File.Exists(dir))
				{
					var lineList = new List<string>();
					string line;
					using (StreamReader sr = new StreamReader(dir))
					{
						while ((line = sr.ReadLine()) != null)
						{
							lineList.Add(line);
						}
					}

					string[] lines = lineList.ToArray();

					// Each field is the number after the first occurrence of its letter, up to the
					// next space, as in "X10 Y-5 Z2 H64 I20 F0". A line missing a letter throws;
					// the error is logged with the path, and LoadRemoveLayout is not reached.
					foreach (string l in lines)
					{
						// X
						short x = (short)Convert.ToInt32(
							l.Substring(l.IndexOf('X')).Trim('X').Split(' ')[0]);

						// Y
						short y = (short)Convert.ToInt32(
							l.Substring(l.IndexOf('Y')).Trim('Y').Split(' ')[0]);

						// Z
						short z = (short)Convert.ToInt32(
							l.Substring(l.IndexOf('Z')).Trim('Z').Split(' ')[0]);

						// Heading
						byte heading = (byte)Convert.ToInt32(
							l.Substring(l.IndexOf('H')).Trim('H').Split(' ')[0]);

						// Index
						byte index = (byte)Convert.ToInt32(
							l.Substring(l.IndexOf('I')).Trim('I').Split(' ')[0]);

						// Flag
						byte flag = (byte)Convert.ToInt32(
							l.Substring(l.IndexOf('F')).Trim('F').Split(' ')[0]);

						// Parsed values are cast to short or byte, so out-of-range numbers wrap
						// rather than fail.
						AUP.LAYOUT.OBJECTS.Info.Add(
							new ObjectInfo
								{
									X = x,
									Y = y,
									Zchar = z,
									Heading = heading,
									Index = index,
									Flags = flag
								});
					}

					LoadRemoveLayout();
				}
			}
			catch
			{
				LogError(System.Reflection.MethodBase.GetCurrentMethod().Name + ": " + dir);
			}
		}

		/// <summary>
		/// Count the lines (objects) of a layout file.
		/// </summary>
		/// <param name="path">Layout file.</param>
		private int FileCountLines(string path)
		{
			// Blank lines are counted too, so this is the number of lines, not of parsed objects.
			return File.ReadLines(path).Count();
		}

		/// <summary>
		/// Load remove layout.
		/// </summary>
		public void LoadRemoveLayout()
		{
			try
			{
				int count = AUP.LAYOUT.OBJECTS.Info.Count;
				// Each call sends at most one batch and moves INDEX forward. A later call
				// continues from there, and the call that finds INDEX equal to count finishes the
				// job.
				if (AUP.LAYOUT.INDEX < count)
				{
					byte objs = 0;
					// The first batch carries the remainder and later ones are full. For example,
					// 130 objects with a packet size of 60 go as 10, 60 and 60, and INDEX reaches
					// 130. When count is a multiple of the packet size, every batch is full.
					if (!(AUP.LAYOUT.INDEX < count % AUT_PACKET_MAX))
					{
						objs = AUT_PACKET_MAX;
					}
					else
					{
						objs = (byte)(count % AUT_PACKET_MAX);
					}

					var axm = new IS_AXM();
					// Each batch gets a new IS_AXM whose action follows ACTION, not the PMOAction
					// set on the stored list.
					if (AUP.LAYOUT.ACTION == 1)
					{
						axm.PMOAction = ActionFlags.PMO_ADD_OBJECTS;
					}
					else if (AUP.LAYOUT.ACTION == 2)
					{
						axm.PMOAction = ActionFlags.PMO_DEL_OBJECTS;
					}

					for (byte i = 0; i < objs; i++)
					{
						axm.Info.Add(AUP.LAYOUT.OBJECTS.Info[AUP.LAYOUT.INDEX]);
						AUP.LAYOUT.INDEX += 1;
					}

					Axm2(0, axm);
				}
				else if (AUP.LAYOUT.INDEX == count)
				{
					// An empty file reaches this branch on the first call, so it is marked loaded
					// or removed without sending any packet.
					string done = string.Empty;
					if (AUP.LAYOUT.ACTION == 1)
					{
						done = "loaded";
						AUP.LAYOUTSLOADED.Add(AUP.LAYOUT.NAME);
					}
					else if (AUP.LAYOUT.ACTION == 2)
					{
						done = "removed";
						AUP.LAYOUTSLOADED.Remove(AUP.LAYOUT.NAME);
					}

					Mtc2("^8Layout " + done + " (" + AUP.LAYOUT.NAME + "^8)");

					// Reset layout
					AUP.LAYOUT = new LAYOUT();

					// Update Layouts button
					foreach (Data conn in CNS.Values)
					{
						// Every connection with its panel open is redrawn with click id 0, so
						// greyed and loaded states update at once.
						if (conn.Layouts)
						{
							Layouts(conn.UCID, 0);
						}
					}
				}
			}
			catch
			{
				LogError(System.Reflection.MethodBase.GetCurrentMethod().Name);
			}
		}
	}
}
