// Stand-in for the vendor framework's utility library (DVDVideoSoft.Utils and the upload types),
// which cannot be had here. Only the members the program calls, each doing the real work.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;

namespace DVDVideoSoft.Utils
{
	public interface ILogWriter
	{
		bool IsTraceEnabled { get; }
		bool IsErrorEnabled { get; }
		void Trace(string message);
		void Debug(string message);
		void Info(string message);
		void Error(string message);
	}

	/// <summary>Writes log lines to standard error; levels 1 error … 4 debug, 5 trace.</summary>
	public class LogWriter : ILogWriter
	{
		public int Level = 4;
		public bool IsTraceEnabled { get { return Level >= 5; } }
		public bool IsErrorEnabled { get { return Level >= 1; } }
		public void Trace(string message) { Write(5, "TRACE", message); }
		public void Debug(string message) { Write(4, "DEBUG", message); }
		public void Info(string message) { Write(3, "INFO", message); }
		public void Error(string message) { Write(1, "ERROR", message); }

		private void Write(int level, string name, string message)
		{
			if (Level >= level)
				Console.Error.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + name + " " + message);
		}
	}

	public static class FUt
	{
		public static bool IsNullOrEmpty(string value)
		{
			return string.IsNullOrEmpty(value);
		}
	}

	/// <summary>Raised when the failure was already shown to the user, so nothing more is shown.</summary>
	public class CaughtAndHandledException : Exception
	{
	}

	/// <summary>Values under HKEY_CURRENT_USER (localMachine false) or HKEY_LOCAL_MACHINE.</summary>
	public static class Regedit
	{
		public static int ReadInt(bool localMachine, string keyPath, string name, int defaultValue)
		{
			object value = Read(localMachine, keyPath, name);
			int result;
			return value != null && int.TryParse(value.ToString(), out result) ? result : defaultValue;
		}

		public static object Read(bool localMachine, string keyPath, string name)
		{
			using (RegistryKey key = (localMachine ? Registry.LocalMachine : Registry.CurrentUser).OpenSubKey(keyPath))
				return key == null ? null : key.GetValue(name);
		}

		public static void Write(bool localMachine, string keyPath, string name, object value)
		{
			using (RegistryKey key = (localMachine ? Registry.LocalMachine : Registry.CurrentUser).CreateSubKey(keyPath))
				key.SetValue(name, value is bool ? ((bool)value ? 1 : 0) : value ?? "");
		}
	}

	public static class FileUtils
	{
		public enum DvsFolderType { CommonLib }

		/// <summary>A folder of that type's name under the program's own folder.</summary>
		public static string GetDvsPath(DvsFolderType folderType)
		{
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folderType.ToString());
		}
	}

	public static class NetUtils
	{
		public enum ProxyConfiguration { NoProxy = 0, SystemProxy = 1, ManualProxy = 2 }

		/// <summary>The system proxy as the environment names it (http_proxy), or null.</summary>
		public static Uri GetSystemProxy()
		{
			string value = Environment.GetEnvironmentVariable("http_proxy") ?? Environment.GetEnvironmentVariable("HTTP_PROXY");
			Uri uri;
			if (string.IsNullOrEmpty(value))
				return null;
			return Uri.TryCreate(value.Contains("://") ? value : "http://" + value, UriKind.Absolute, out uri) ? uri : null;
		}
	}
}

namespace DVDVideoSoft.Utils.UploadTypes
{
	public enum UploadResult
	{
		Success, UnknownError, NoInternetConnect, InvalidLogin, InvalidParam, Cancelled, IOError,
		UnknownMediaType, OutOfMemory, RetryNumberExceeded, ExceedsLimits, NetworkError, WebError
	}

	public class UploadInfo
	{
		public ulong Id;
		public string FileName;
		public string Title;
		public string Desc;
		public long FileSize;
	}

	public class UploadResultInfo
	{
		public ulong Id;
		public string FileName;
		public string URL;
		public UploadResult Result;
	}

	/// <summary>One upload run: the files, their results (the same lists the caller holds) and the connection.</summary>
	public class UploadTask
	{
		public readonly List<UploadInfo> Items;
		public readonly List<UploadResultInfo> Results;
		public readonly bool UseProxy;
		public readonly string ProxyServer, ProxyUser, ProxyPassword;
		public readonly int ProxyPort;

		public UploadTask(List<UploadInfo> items, List<UploadResultInfo> results, string appId, string appSecret, string sessionKey,
			bool useProxy, string proxyServer, int proxyPort, string proxyUser, string proxyPassword)
		{
			Items = items; Results = results;
			UseProxy = useProxy; ProxyServer = proxyServer; ProxyPort = proxyPort; ProxyUser = proxyUser; ProxyPassword = proxyPassword;
		}
	}
}
