using System;
using System.Runtime.InteropServices;
using FreeUploaderForFacebook.Win32Interop;

namespace FreeUploaderForFacebook
	{
	/// <summary>
	/// One export of the engine library, bound by name: Init resolves it into a delegate of type T.
	/// </summary>
	public class UploadEngineProcedureHolder<T> where T : class
		{
		private readonly string _name;
		private T _proc;

		public UploadEngineProcedureHolder(string name)
			{
			_name = name;
			}

		public void Init(IntPtr lib)
			{
			IntPtr pProc = Win32SysUtils.GetProcAddress(lib, _name);
			if (pProc == IntPtr.Zero)
				throw new UploadEngineException(0, 23, "Procedure " + _name + " not found.");
			_proc = (T)(object)Marshal.GetDelegateForFunctionPointer(pProc, typeof(T));
			}

		public T GetProc()
			{
			return _proc;
			}

		public void Clear()
			{
			_proc = null;
			}
		};
	};
