using System;

namespace FreeUploaderForFacebook
	{
	/// <summary>
	/// A failed engine call: the engine's own result code, and the wrapper's code for what it was
	/// doing (3 not opened, 6 unknown open error, 12 library missing, 22 library not loaded,
	/// 23 procedure missing).
	/// </summary>
	public class UploadEngineException : Exception
		{
		private readonly uint _systemError;
		private readonly uint _customError;

		public UploadEngineException(uint systemError, uint customError, string message)
			: base(message)
			{
			_systemError = systemError;
			_customError = customError;
			}

		public uint SystemError
			{
			get { return _systemError; }
			}

		public uint CustomError
			{
			get { return _customError; }
			}
		};
	};
