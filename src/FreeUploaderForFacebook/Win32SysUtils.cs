using System;
using System.Runtime.InteropServices;

namespace FreeUploaderForFacebook.Win32Interop
	{
	/// <summary>
	/// The Windows loader calls that bind the engine library at run time.
	/// </summary>
	public static class Win32SysUtils
		{
		[DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Ansi, BestFitMapping = false)]
		public static extern IntPtr LoadLibrary(string lpFileName);

		[DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true, BestFitMapping = false)]
		public static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);

		[DllImport("kernel32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool FreeLibrary(IntPtr hModule);
		};
	};
