// Stand-in for the vendor framework's shared API (program table, setting names, progress types,
// common texts), which cannot be had here. Only the members the program calls.
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using DVDVideoSoft.AppFx;

namespace DVDVideoSoft.AppFxApi
{
	public static class Programs
	{
		/// <summary>Registry root of the vendor's programs, under HKEY_CURRENT_USER.</summary>
		public const string DVS_REG_ROOT = @"Software\DVDVideoSoft\";

		/// <summary>Where the program pages live; the browser is not rebuilt here.</summary>
		public const string ProgramPageBase = "https://www.example.com/programs/";

		/// <summary>The page name of a program: its assembly name in lower case, words joined by '-'.</summary>
		public static string GetProgramPageUrlSubstring(string programName)
		{
			return Regex.Replace(programName, "(?<=[a-z])(?=[A-Z])", "-").ToLowerInvariant();
		}

		/// <summary>Browser stand-in: the address that would open is logged.</summary>
		public static void OpenProgramPage(string programPageUrlSubstring)
		{
			DvsMain.Log.Info("Open in browser: " + ProgramPageBase + programPageUrlSubstring + ".htm");
		}
	}

	public enum UIProgressState { NoProgress, Indeterminate }

	public enum ProgressDisplayMode { ProgressSimple }

	public enum ProgressColorKind { Current }

	public class ProcessingString
	{
		public readonly string Text;
		public readonly Color Color;

		public ProcessingString(string text, Color color)
		{
			Text = text; Color = color;
		}
	}
}

namespace DVDVideoSoft.AppFxApi.Defs
{
	/// <summary>Names of the program's settings in the provider and the registry.</summary>
	public enum PN
	{
		VersionStr, AvailableThemes, CurrentTheme, CurrentCulture, LogLevel, Logger,
		ProxyAddress, ProxyPort, SystemProxyAddress, SystemProxyPort, EnableProxyAuth, ProxyUserName, ProxyPassword
	}

	/// <summary>Settings shared by all of the vendor's programs.</summary>
	public enum CommonPN { UseProxy }
}

namespace DVDVideoSoft.Resources
{
	public static class CommonData
	{
		public const string Uploading = "Uploading";
		public const string UploadResults = "Upload results";
		public const string InvalidLoginPassword = "Invalid login or password.";
		public const string FileTooLarge = "The file is too large.";
		public const string VideoFileSizeExceedsLimits = "The video file size exceeds the limits.";
		public const string ConnectionError = "Connection error.";
		public const string Cancelled = "Cancelled.";
		public const string UnsupportedFileFormat = "Unsupported file format.";
	}
}
