namespace InSimDotNet.ClaViCo
{
	using System;
	using System.Globalization;
	using System.IO;
	using System.Text.RegularExpressions;

	/// <summary>
	/// ClaViCo's helpers: text, dates and the error log
	/// </summary>
	public static class Methods
	{
		/// <summary>
		/// Strips the game's colour codes (^0 to ^9)
		/// </summary>
		public static string TrimColors(this string text)
		{
			// Removes a caret and one digit, so "^1Red^7" gives "Red" while "^L" stays. Null text
			// throws.
			return Regex.Replace(text, @"\^[0-9]", "");
		}

		public static bool InvertBool(this bool value)
		{
			return !value;
		}

		/// <summary>
		/// day/month/year, as StringToDatetime reads it
		/// </summary>
		public static string GetDate()
		{
			// Invariant culture keeps the slashes; in a custom format "/" otherwise becomes the
			// culture's date separator.
			return DateTime.Now.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// hour:minute:second, as StringToDatetime reads it
		/// </summary>
		public static string GetTime()
		{
			return DateTime.Now.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Appends a dated line to the log file
		/// </summary>
		public static void WriteLog(string text, string file)
		{
			File.AppendAllText(file, GetDate() + " " + GetTime() + " " + text + Environment.NewLine);
		}

		/// <summary>
		/// The short track name that prefixes layout files, "BL1R" gives "BL1"
		/// </summary>
		public static string TrackNameShort(string track)
		{
			// Names under three characters come back whole; null throws.
			return track.Substring(0, Math.Min(3, track.Length));
		}
	}
}
