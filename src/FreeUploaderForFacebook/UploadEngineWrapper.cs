/*
 * Loads a native upload library at run time and exposes its exports as ordinary methods. Open
 * checks that the library file exists, loads it with LoadLibrary and gives the handle to one
 * procedure holder per export; the constructor creates each holder with its export name. Every
 * public call checks the opened flag, gets the delegate from its holder, invokes it and turns any
 * nonzero return code into an UploadEngineException that carries that code. Item properties come
 * back as UTF-16 buffers that become strings, and type, status, size and error are parsed further.
 * Open must succeed before any other call, and Close stops the upload before cleanup.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using DVDVideoSoft.Utils;
using FreeUploaderForFacebook.Win32Interop;

#pragma warning disable 108

namespace FreeUploaderForFacebook
{
	/// <summary>
	/// UploadEngine Wrapper
	/// </summary>
	public class UploadEngineWrapper
	{
		/// <summary>
		/// These signatures match the native exports. Each returns a UInt32 status, and the callers
		/// treat 0 as success. Strings are marshaled as LPWStr, that is, as pointers to
		/// null-terminated UTF-16 text.
		/// </summary>
		private delegate UInt32 SetNetProxyDelegate([MarshalAs(UnmanagedType.LPWStr)] string server, Int32 port, [MarshalAs(UnmanagedType.LPWStr)] string userLogin,
												   [MarshalAs(UnmanagedType.LPWStr)] string userPassword);

		private delegate UInt32 UseSystemNetProxyDelegate();

		private delegate UInt32 UserLoginDelegate();

		private delegate UInt32 UserLogoutDelegate();

		/// <summary>
		/// A ref bool uses the default bool marshaling, a 4-byte Win32 BOOL that the native side
		/// writes into.
		/// </summary>
		private delegate UInt32 IsUserAuthorizedDelegate(ref bool authorized);

		private delegate UInt32 SetParentWindowDelegate(UInt64 parentWindow);

		private delegate UInt32 AddVideoDelegate([MarshalAs(UnmanagedType.LPWStr)] string filePath, [MarshalAs(UnmanagedType.LPWStr)] string title,
												   [MarshalAs(UnmanagedType.LPWStr)] string description, ref UInt64 itemId);

		private delegate UInt32 AddPhotoDelegate([MarshalAs(UnmanagedType.LPWStr)] string filePath, [MarshalAs(UnmanagedType.LPWStr)] string photoName,
												   [MarshalAs(UnmanagedType.LPWStr)] string description, ref UInt64 itemId);

		private delegate UInt32 StartUploadDelegate();

		private delegate UInt32 StopUploadDelegate();

		private delegate UInt32 WaitUploadCompleteDelegate();

		private delegate UInt32 WaitUploadCompleteTimeoutDelegate(UInt32 milliseconds);

		private delegate UInt32 IsUploaderBusyDelegate(ref bool busy);

		private delegate UInt32 GetUploadItemsNumberDelegate(ref int itemsNumber);

		private delegate UInt32 GetUploadItemIdByIndexDelegate(int itemIndex, ref UInt64 itemId);

		/// <summary>
		/// propertyValue is a buffer the caller allocates. propertyValueSize goes in as the
		/// buffer's capacity in 16-bit units and comes back as the length the native side reports.
		/// </summary>
		private delegate UInt32 GetUploadItemPropertyDelegate(UInt64 itemId, int propertyType, [MarshalAs(UnmanagedType.LPArray)] UInt16[] propertyValue,
												   [MarshalAs(UnmanagedType.U4)] ref UInt32 propertyValueSize);

		private delegate UInt32 DeleteUploadItemDelegate(UInt64 itemId);

		private delegate UInt32 DeleteAllUploadItemsDelegate();

		/// <summary>
		/// Only a function pointer for the callback crosses to native code, so the managed delegate
		/// must be kept alive by a reference on the managed side.
		/// </summary>
		private delegate UInt32 SetUploadCallbackDelegate(UploadEngineDefs.FileUploadCallback callback);

		private delegate UInt32 GetFileMimeTypeDelegate([MarshalAs(UnmanagedType.LPWStr)] string filePath, [MarshalAs(UnmanagedType.LPArray)] UInt16[] mime,
												   [MarshalAs(UnmanagedType.U4)] ref UInt32 mimeSize);

		/// <summary>
		/// Set only after Open has initialized every holder, and read through IsOpened under
		/// _lockObject.
		/// </summary>
		private bool _bIsOpened;
		/// <summary>
		/// While this is true, _CleanUpAll returns at once. The constructor sets it to true and no
		/// code here clears it.
		/// </summary>
		private bool _bUserDll;
		/// <summary>
		/// Module handle from LoadLibrary. A value of zero means no library is loaded.
		/// </summary>
		private IntPtr _ehLib;

		/// <summary>
		/// Guards reads and writes of _bIsOpened.
		/// </summary>
		private volatile object _lockObject;

		/// <summary>
		/// Each holder pairs one delegate type with one export name. It is given the library handle
		/// in _OpenInternal and hands out the callable delegate through GetProc.
		/// </summary>
		private UploadEngineProcedureHolder<SetNetProxyDelegate> _setNetProxyProcHolder;
		private UploadEngineProcedureHolder<UseSystemNetProxyDelegate> _setNetProxyFromSystemProcHolder;
		private UploadEngineProcedureHolder<UserLoginDelegate> _userLoginProcHolder;
		private UploadEngineProcedureHolder<UserLogoutDelegate> _userLogoutProcHolder;
		private UploadEngineProcedureHolder<IsUserAuthorizedDelegate> _isUserAuthorizedProcHolder;
		private UploadEngineProcedureHolder<SetParentWindowDelegate> _setParentWindowToLoginProcHolder;
		private UploadEngineProcedureHolder<AddVideoDelegate> _addVideoToUploadIntoUserProfileHolder;
		private UploadEngineProcedureHolder<AddPhotoDelegate> _addPhotoToUploadIntoUserProfileHolder;
		private UploadEngineProcedureHolder<StartUploadDelegate> _startUploadProcHolder;
		private UploadEngineProcedureHolder<StopUploadDelegate> _stopUploadProcHolder;
		private UploadEngineProcedureHolder<WaitUploadCompleteDelegate> _waitUploadCompleteHolder;
		private UploadEngineProcedureHolder<WaitUploadCompleteTimeoutDelegate> _waitUploadCompleteMsHolder;
		private UploadEngineProcedureHolder<IsUploaderBusyDelegate> _isUploaderBusyProcHolder;
		private UploadEngineProcedureHolder<GetUploadItemsNumberDelegate> _getUploadItemsNumberProcHolder;
		private UploadEngineProcedureHolder<GetUploadItemIdByIndexDelegate> _getUploadItemIdByIndexProcHolder;
		private UploadEngineProcedureHolder<GetUploadItemPropertyDelegate> _getUploadItemPropertyProcHolder;
		private UploadEngineProcedureHolder<DeleteUploadItemDelegate> _deleteUploadItemProcHolder;
		private UploadEngineProcedureHolder<DeleteAllUploadItemsDelegate> _deleteAllUploadItemsProcHolder;
		private UploadEngineProcedureHolder<SetUploadCallbackDelegate> _setUploadCallbackProcHolder;
		private UploadEngineProcedureHolder<GetFileMimeTypeDelegate> _getFileMimeTypeProcHolder;

		/// <summary>
		/// Only names are given to the holders here; the library itself is loaded later by Open.
		/// Because no code here sets a holder back to null, the null checks in _CleanUpAll find
		/// every holder present.
		/// </summary>
		public UploadEngineWrapper()
		{
			_bIsOpened = false; _ehLib = IntPtr.Zero; _lockObject = new object();
			_bUserDll = true;

			_setNetProxyProcHolder = new UploadEngineProcedureHolder<SetNetProxyDelegate>("UE_SetNetProxy");
			_setNetProxyFromSystemProcHolder = new UploadEngineProcedureHolder<UseSystemNetProxyDelegate>("UE_UseSystemNetProxy");
			_userLoginProcHolder = new UploadEngineProcedureHolder<UserLoginDelegate>("UE_UserLogin");
			_userLogoutProcHolder = new UploadEngineProcedureHolder<UserLogoutDelegate>("UE_UserLogOut");
			_isUserAuthorizedProcHolder = new UploadEngineProcedureHolder<IsUserAuthorizedDelegate>("UE_IsUserAuthorized");
			_setParentWindowToLoginProcHolder = new UploadEngineProcedureHolder<SetParentWindowDelegate>("UE_SetParentWindowToLogin");
			_addVideoToUploadIntoUserProfileHolder = new UploadEngineProcedureHolder<AddVideoDelegate>("UE_AddVideoToUploadIntoUserProfile");
			_addPhotoToUploadIntoUserProfileHolder = new UploadEngineProcedureHolder<AddPhotoDelegate>("UE_AddPhotoToUploadIntoUserProfile");
			_startUploadProcHolder = new UploadEngineProcedureHolder<StartUploadDelegate>("UE_StartUpload");
			_stopUploadProcHolder = new UploadEngineProcedureHolder<StopUploadDelegate>("UE_StopUpload");
			_waitUploadCompleteHolder = new UploadEngineProcedureHolder<WaitUploadCompleteDelegate>("UE_WaitUploadComplete");
			_waitUploadCompleteMsHolder = new UploadEngineProcedureHolder<WaitUploadCompleteTimeoutDelegate>("UE_WaitUploadCompleteMs");
			_isUploaderBusyProcHolder = new UploadEngineProcedureHolder<IsUploaderBusyDelegate>("UE_IsUploaderBusy");
			_getUploadItemsNumberProcHolder = new UploadEngineProcedureHolder<GetUploadItemsNumberDelegate>("UE_GetUploadItemsNumber");
			_getUploadItemIdByIndexProcHolder = new UploadEngineProcedureHolder<GetUploadItemIdByIndexDelegate>("UE_GetUploadItemIdByIndex");
			_getUploadItemPropertyProcHolder = new UploadEngineProcedureHolder<GetUploadItemPropertyDelegate>("UE_GetUploadItemProperty");
			_deleteUploadItemProcHolder = new UploadEngineProcedureHolder<DeleteUploadItemDelegate>("UE_DeleteUploadItem");
			_deleteAllUploadItemsProcHolder = new UploadEngineProcedureHolder<DeleteAllUploadItemsDelegate>("UE_DeleteAllUploadItems");
			_setUploadCallbackProcHolder = new UploadEngineProcedureHolder<SetUploadCallbackDelegate>("UE_SetUploadCallback");
			_getFileMimeTypeProcHolder = new UploadEngineProcedureHolder<GetFileMimeTypeDelegate>("UE_GetFileMimeType");
		}

		public bool IsOpened()
		{
			lock (_lockObject)
			{
				return _bIsOpened;
			}
		}

		public void Open()
		{
			// Calling Open again on an opened wrapper does nothing.
			if (IsOpened())
				return;

			// The file check runs before any load, so a missing library is reported as code 12
			// rather than as a load failure.
			_CheckForDependLibs();

			try
			{
				// Engine exceptions are cleaned up after and rethrown with their code unchanged.
				// Any other exception gets the same cleanup and is rethrown wrapped as code 6 with
				// its message appended.
				_OpenInternal();
			}

			catch (UploadEngineException error)
			{
				_CleanUpAll();
				throw error;
			}

			catch (Exception error)
			{
				_CleanUpAll();
				throw new UploadEngineException(0, 6, "Unknown open error: " + error.Message);
			}

			// The flag is set only after _OpenInternal has returned, so _CheckOpened lets calls
			// through only once every holder has received the handle.
			lock (_lockObject)
			{
				_bIsOpened = true;
			}
		}

		public void Close()
		{
			if (!IsOpened())
				return;

			// StopUpload runs while the flag is still true, because its own _CheckOpened would
			// throw otherwise. If it throws, cleanup and the flag reset do not run.
			StopUpload();

			_CleanUpAll();

			lock (_lockObject)
			{
				_bIsOpened = false;
			}
		}

		/// <summary>
		/// Every wrapper call below follows this pattern: the opened check, then the native call,
		/// then an exception carrying the native status and 0 as the second code when the status is
		/// nonzero.
		/// </summary>
		public void SetNetProxy(string server, int port, string userLogin, string userPassword)
		{
			_CheckOpened();
			UInt32 nResult = _setNetProxyProcHolder.GetProc()(server, port, userLogin, userPassword);
			if (nResult != 0) throw new UploadEngineException(nResult, 0, "Failed to set net proxy");
		}

		public void UseSystemNetProxy()
		{
			_CheckOpened();
			UInt32 nResult = _setNetProxyFromSystemProcHolder.GetProc()();
			if (nResult != 0) throw new UploadEngineException(nResult, 0, "Failed to set system net proxy");
		}

		public void UserLogin()
		{
			_CheckOpened();
			UInt32 nResult = _userLoginProcHolder.GetProc()();
			if (nResult != 0) throw new UploadEngineException(nResult, 0, "Failed to login to Facebook");
		}

		public void UserLogout()
		{
			_CheckOpened();
			UInt32 nResult = _userLogoutProcHolder.GetProc()();
			if (nResult != 0) throw new UploadEngineException(nResult, 0, "Failed to logout from Facebook");
		}

		public bool IsUserAuthorized()
		{
			_CheckOpened();
			// The value starts as false and is returned only when the status is 0. Any other
			// status throws instead.
			bool bAuthorized = false;
			UInt32 nResult = _isUserAuthorizedProcHolder.GetProc()(ref bAuthorized);
			if (nResult != 0) throw new UploadEngineException(nResult, 0, "Failed to get login status");
			return bAuthorized;
		}

		public void SetParentWindowToLogin(UInt64 parentWindow)
		{
			_CheckOpened();
			UInt32 nResult = _setParentWindowToLoginProcHolder.GetProc()(parentWindow);
			if (nResult != 0) throw new UploadEngineException(nResult, 0, "Failed to set parent window");
		}

		/// <summary>
		/// The native side writes the new item's id into itemId. That id is the key used by the
		/// GetUploadItem* methods and by DeleteUploadItem.
		/// </summary>
		public UInt64 AddVideoToUploadIntoUserProfile(string filePath, string title, string description)
		{
			_CheckOpened();
			UInt64 itemId = 0;
			UInt32 nResult = _addVideoToUploadIntoUserProfileHolder.GetProc()(filePath, title, description, ref itemId);
			if (nResult != 0)
				throw new UploadEngineException(nResult, 0, "Failed to add video .. to upload");
			return itemId;
		}

		public UInt64 AddPhotoToUploadIntoUserProfile(string filePath, string photoName, string description)
		{
			_CheckOpened();
			UInt64 itemId = 0;
			UInt32 nResult = _addPhotoToUploadIntoUserProfileHolder.GetProc()(filePath, photoName, description, ref itemId);
			if (nResult != 0) throw new UploadEngineException(nResult, 0, "Failed to add photo to upload");
			return itemId;
		}

		public void StartUpload()
		{
			_CheckOpened();
			UInt32 nResult = _startUploadProcHolder.GetProc()();
			if (nResult != 0) throw new UploadEngineException(nResult, 0, "Failed to start upload");
		}

		public void StopUpload()
		{
			_CheckOpened();
			UInt32 nResult = _stopUploadProcHolder.GetProc()();
			if (nResult != 0) throw new UploadEngineException(nResult, 0, "Failed upload stop");
		}

		public void WaitUploadComplete()
		{
			_CheckOpened();
			UInt32 nResult = _waitUploadCompleteHolder.GetProc()();
			if (nResult != 0) throw new UploadEngineException(nResult, 0, "Failed to wait upload complete");
		}

		/// <summary>
		/// Same as the untimed wait, except that the millisecond count is passed to the timed
		/// export.
		/// </summary>
		public void WaitUploadComplete(UInt32 milliseconds)
		{
			_CheckOpened();
			UInt32 nResult = _waitUploadCompleteMsHolder.GetProc()(milliseconds);
			if (nResult != 0) throw new UploadEngineException(nResult, 0, "Failed to wait upload complete");
		}

		public bool IsUploaderBusy()
		{
			_CheckOpened();
			bool bBusy = false;
			UInt32 nResult = _isUploaderBusyProcHolder.GetProc()(ref bBusy);
			if (nResult != 0) throw new UploadEngineException(nResult, 0, "Failed to check upload state");
			return bBusy;
		}

		/// <summary>
		/// Together with GetUploadItemIdByIndex, this lets a caller walk the queued items by index
		/// and collect their ids.
		/// </summary>
		public int GetUploadItemsNumber()
		{
			_CheckOpened();
			int nItemsNumber = 0;
			UInt32 nResult = _getUploadItemsNumberProcHolder.GetProc()(ref nItemsNumber);
			if (nResult != 0) throw new UploadEngineException(nResult, 0, "Failed to get upload items number");
			return nItemsNumber;
		}

		public UInt64 GetUploadItemIdByIndex(int itemIndex)
		{
			_CheckOpened();
			UInt64 itemId = 0;
			UInt32 nResult = _getUploadItemIdByIndexProcHolder.GetProc()(itemIndex, ref itemId);
			if (nResult != 0) throw new UploadEngineException(nResult, 0, "Failed to get upload item ID");
			return itemId;
		}

		/// <summary>
		/// Every item getter funnels through here. It passes a 2048-unit buffer, reads the reported
		/// length and builds the string one UTF-16 unit at a time.
		/// </summary>
		public string GetUploadItemProperty(UInt64 itemId, int propertyType)
		{
			string szPropertyValue;
			UInt32 nBufferLen = 2048, nResultingLen;
			_CheckOpened();
			UInt16[] pBuffer = new UInt16[nBufferLen];
			// On the way in, this is the capacity. On the way out, it is the length as the native
			// side reports it.
			nResultingLen = nBufferLen;
			UInt32 nResult = _getUploadItemPropertyProcHolder.GetProc()(itemId, propertyType, pBuffer, ref nResultingLen);
			if (nResult != 0)
				throw new UploadEngineException(nResult, 0, "Failed to get upload item property");
			StringBuilder stb = new StringBuilder();
			// This guard keeps the UInt32 subtraction below from wrapping: 0 - 1 would become
			// 4294967295. A reported length of 0 or 1 gives an empty string.
			if (nResultingLen > 1)
			{
				// The last reported unit is dropped as the terminator, and the copy is capped at
				// the buffer size. For example, a reported length of 6 for "video" plus its
				// terminator copies 5 units, and a reported length of 3000 copies only 2048.
				for (Int64 i = 0; i < nResultingLen - 1 && i < nBufferLen; i++)
					stb.Append((char)pBuffer[i]);
			}
			szPropertyValue = stb.ToString();
			return szPropertyValue;
		}

		public UploadEngineDefs.UploadItemType GetUploadItemType(UInt64 itemId)
		{
			UploadEngineDefs.UploadItemType nUploadItemType;
			_CheckOpened();
			// The comparison ignores case, so "Video" and "VIDEO" both map to Video. An empty or
			// unrecognized value maps to Unknown.
			string szPropertyValue = GetUploadItemProperty(itemId, (int)UploadEngineDefs.UploadItemProperty.Type);
			if (String.IsNullOrEmpty(szPropertyValue))
				nUploadItemType = UploadEngineDefs.UploadItemType.Unknown;
			else if (String.Compare(szPropertyValue, "video", true) == 0)
				nUploadItemType = UploadEngineDefs.UploadItemType.Video;
			else if (String.Compare(szPropertyValue, "photo", true) == 0)
				nUploadItemType = UploadEngineDefs.UploadItemType.Photo;
			else
				nUploadItemType = UploadEngineDefs.UploadItemType.Unknown;
			return nUploadItemType;
		}

		public UploadEngineDefs.UploadItemStatus GetUploadItemStatus(UInt64 itemId)
		{
			UploadEngineDefs.UploadItemStatus nUploadItemStatus;
			_CheckOpened();
			// Only the four literals below are recognized, compared without regard to case. For
			// example, "in-process" gives InProcess, and any other text gives Unknown.
			string szPropertyValue = GetUploadItemProperty(itemId, (int)UploadEngineDefs.UploadItemProperty.Status);
			if (String.IsNullOrEmpty(szPropertyValue))
				nUploadItemStatus = UploadEngineDefs.UploadItemStatus.Unknown;
			else if (String.Compare(szPropertyValue, "Pending", true) == 0)
				nUploadItemStatus = UploadEngineDefs.UploadItemStatus.Pending;
			else if (String.Compare(szPropertyValue, "In-process", true) == 0)
				nUploadItemStatus = UploadEngineDefs.UploadItemStatus.InProcess;
			else if (String.Compare(szPropertyValue, "Processed", true) == 0)
				nUploadItemStatus = UploadEngineDefs.UploadItemStatus.Processed;
			else if (String.Compare(szPropertyValue, "Failed", true) == 0)
				nUploadItemStatus = UploadEngineDefs.UploadItemStatus.Failed;
			else
				nUploadItemStatus = UploadEngineDefs.UploadItemStatus.Unknown;
			return nUploadItemStatus;
		}

		/// <summary>
		/// These thin getters have no check of their own; the opened check happens inside
		/// GetUploadItemProperty.
		/// </summary>
		public string GetUploadItemTitle(UInt64 itemId)
		{
			return GetUploadItemProperty(itemId, (int)UploadEngineDefs.UploadItemProperty.Title);
		}

		public string GetUploadItemDescription(UInt64 itemId)
		{
			return GetUploadItemProperty(itemId, (int)UploadEngineDefs.UploadItemProperty.Description);
		}

		public string GetUploadItemMime(UInt64 itemId)
		{
			return GetUploadItemProperty(itemId, (int)UploadEngineDefs.UploadItemProperty.Mime);
		}

		public string GetUploadItemFilePath(UInt64 itemId)
		{
			return GetUploadItemProperty(itemId, (int)UploadEngineDefs.UploadItemProperty.FilePath);
		}

		public string GetUploadItemFacebookId(UInt64 itemId)
		{
			return GetUploadItemProperty(itemId, (int)UploadEngineDefs.UploadItemProperty.FacebookId);
		}

		public string GetUploadItemFacebookPostId(UInt64 itemId)
		{
			return GetUploadItemProperty(itemId, (int)UploadEngineDefs.UploadItemProperty.FacebookPostId);
		}

		/// <summary>
		/// An empty value, a non-numeric value such as "abc", or a number beyond Int64 all give 0,
		/// because parse failures are swallowed.
		/// </summary>
		public Int64 GetUploadItemFileSize(UInt64 itemId)
		{
			Int64 nFileSize = 0;
			String szFileSize = GetUploadItemProperty(itemId, (int)UploadEngineDefs.UploadItemProperty.FileSize);
			if (!String.IsNullOrEmpty(szFileSize))
			{
				try
				{
					nFileSize = Int64.Parse(szFileSize);
				}

				catch { }
			}
			return nFileSize;
		}

		public UploadEngineDefs.UploadItemError GetUploadItemError(UInt64 itemId)
		{
			// A field whose parse fails is left with whatever value the new instance started with.
			var errInfo = new UploadEngineDefs.UploadItemError();
			String[] errorsInfo = new String[4];
			// The slots are filled out of order, but each index ties a property to one field: 0 is
			// CustomError, 1 is FacebookError, 2 is FacebookErrorCode and 3 is FacebookSubCode.
			errorsInfo[2] = GetUploadItemProperty(itemId, (int)UploadEngineDefs.UploadItemProperty.FacebookErrorCode);
			errorsInfo[0] = GetUploadItemProperty(itemId, (int)UploadEngineDefs.UploadItemProperty.CustomError);
			errorsInfo[1] = GetUploadItemProperty(itemId, (int)UploadEngineDefs.UploadItemProperty.FacebookError);
			errorsInfo[3] = GetUploadItemProperty(itemId, (int)UploadEngineDefs.UploadItemProperty.FacebookSubCode);
			// An empty string sets the field to 0 explicitly. A value UInt32.Parse rejects, such
			// as "-1", "x" or "5000000000", leaves the field as it was.
			if (!String.IsNullOrEmpty(errorsInfo[0]))
			{
				try
				{
					errInfo.customError = UInt32.Parse(errorsInfo[0]);
				}

				catch { }
			}
			else
				errInfo.customError = 0;
			if (!String.IsNullOrEmpty(errorsInfo[1]))
			{
				try
				{
					errInfo.facebookError = UInt32.Parse(errorsInfo[1]);
				}

				catch { }
			}
			else
				errInfo.facebookError = 0;
			// FacebookErrorCode, held in slot 2, is stored in systemError.
			if (!String.IsNullOrEmpty(errorsInfo[2]))
			{
				try
				{
					errInfo.systemError = UInt32.Parse(errorsInfo[2]);
				}

				catch { }
			}
			else
				errInfo.systemError = 0;
			if (!String.IsNullOrEmpty(errorsInfo[3]))
			{
				try
				{
					errInfo.facebookSubError = UInt32.Parse(errorsInfo[3]);
				}

				catch { }
			}
			else
				errInfo.facebookSubError = 0;
			return errInfo;
		}

		public void DeleteUploadItem(UInt64 itemId)
		{
			_CheckOpened();
			UInt32 nResult = _deleteUploadItemProcHolder.GetProc()(itemId);
			// The item id is appended to the message so the failing item can be identified.
			if (nResult != 0) throw new UploadEngineException(nResult, 0, "Failed to delete upload item " + itemId);
		}

		public void DeleteAllUploadItems()
		{
			_CheckOpened();
			UInt32 nResult = _deleteAllUploadItemsProcHolder.GetProc()();
			if (nResult != 0) throw new UploadEngineException(nResult, 0, "Failed to delete all upload items");
		}

		/// <summary>
		/// The native side may call this callback later, so the caller must keep a reference to the
		/// delegate for as long as calls can arrive.
		/// </summary>
		public void SetUploadCallback(UploadEngineDefs.FileUploadCallback callback)
		{
			_CheckOpened();
			UInt32 nResult = _setUploadCallbackProcHolder.GetProc()(callback);
			if (nResult != 0) throw new UploadEngineException(nResult, 0, "Failed to set upload callback");
		}

		/// <summary>
		/// Works like GetUploadItemProperty but with a 512-unit buffer. It copies exactly
		/// nResultingLen units as reported, so a reported 10 yields a 10-character string.
		/// </summary>
		public String GetFileMimeType(String filePath)
		{
			String szFileMime;
			UInt32 nBufferLen = 512, nResultingLen;
			_CheckOpened();
			UInt16[] pBuffer = new UInt16[nBufferLen];
			nResultingLen = nBufferLen;
			UInt32 nResult = _getFileMimeTypeProcHolder.GetProc()(filePath, pBuffer, ref nResultingLen);
			if (nResult != 0) throw new UploadEngineException(nResult, 0, "Failed to get file mime type");
			StringBuilder stb = new StringBuilder();
			for (Int64 i = 0; i < nResultingLen; i++)
				stb.Append((char)pBuffer[i]);
			szFileMime = stb.ToString();
			return szFileMime;
		}

		/// <summary>
		/// Code 3 marks every call made before Open has succeeded or after Close.
		/// </summary>
		private void _CheckOpened()
		{
			if (!IsOpened())
				throw new UploadEngineException(0, 3, "Uploader not opened");
		}

		private void _OpenInternal()
		{
			UInt32 nOpenResult = 0;
			// _GetDllPath is called here and again in the error message, and both calls resolve to
			// the same path unless the file appears or disappears in between.
			_ehLib = Win32SysUtils.LoadLibrary(_GetDllPath());
			if (_ehLib.ToInt64() == 0)
			{
				// The Win32 error is read right after the failed load and before cleanup, so that
				// later calls cannot replace it. It is then thrown with code 22.
				nOpenResult = (uint)Marshal.GetLastWin32Error();
				_CleanUpAll();
				throw new UploadEngineException(nOpenResult, 22, "Failed to initialize library " + _GetDllPath() + ".");
			}
			// Every holder receives the same handle. A failure here leaves Open to run cleanup and
			// report the error.
			_setNetProxyProcHolder.Init(_ehLib);
			_setNetProxyFromSystemProcHolder.Init(_ehLib);
			_userLoginProcHolder.Init(_ehLib);
			_userLogoutProcHolder.Init(_ehLib);
			_isUserAuthorizedProcHolder.Init(_ehLib);
			_setParentWindowToLoginProcHolder.Init(_ehLib);
			_addVideoToUploadIntoUserProfileHolder.Init(_ehLib);
			_addPhotoToUploadIntoUserProfileHolder.Init(_ehLib);
			_startUploadProcHolder.Init(_ehLib);
			_stopUploadProcHolder.Init(_ehLib);
			_waitUploadCompleteHolder.Init(_ehLib);
			_waitUploadCompleteMsHolder.Init(_ehLib);
			_isUploaderBusyProcHolder.Init(_ehLib);
			_getUploadItemsNumberProcHolder.Init(_ehLib);
			_getUploadItemIdByIndexProcHolder.Init(_ehLib);
			_getUploadItemPropertyProcHolder.Init(_ehLib);
			_deleteUploadItemProcHolder.Init(_ehLib);
			_deleteAllUploadItemsProcHolder.Init(_ehLib);
			_setUploadCallbackProcHolder.Init(_ehLib);
			_getFileMimeTypeProcHolder.Init(_ehLib);
		}

		/// <summary>
		/// Used by Open on failure and by Close.
		/// </summary>
		private void _CleanUpAll()
		{
			if (_bUserDll)
				return;
			// FreeLibrary is called only for a nonzero handle. The handle is then reset to zero,
			// so running cleanup a second time does not free the library again.
			if (_ehLib.ToInt64() != 0)
				Win32SysUtils.FreeLibrary(_ehLib);
			_ehLib = new IntPtr(0);
			if (_setNetProxyProcHolder != null) _setNetProxyProcHolder.Clear();
			if (_setNetProxyFromSystemProcHolder != null) _setNetProxyFromSystemProcHolder.Clear();
			if (_userLoginProcHolder != null) _userLoginProcHolder.Clear();
			if (_userLogoutProcHolder != null) _userLogoutProcHolder.Clear();
			if (_isUserAuthorizedProcHolder != null) _isUserAuthorizedProcHolder.Clear();
			if (_setParentWindowToLoginProcHolder != null) _setParentWindowToLoginProcHolder.Clear();
			if (_addVideoToUploadIntoUserProfileHolder != null) _addVideoToUploadIntoUserProfileHolder.Clear();
			if (_addPhotoToUploadIntoUserProfileHolder != null) _addPhotoToUploadIntoUserProfileHolder.Clear();
			if (_startUploadProcHolder != null) _startUploadProcHolder.Clear();
			if (_stopUploadProcHolder != null) _stopUploadProcHolder.Clear();
			if (_waitUploadCompleteHolder != null) _waitUploadCompleteHolder.Clear();
			if (_waitUploadCompleteMsHolder != null) _waitUploadCompleteMsHolder.Clear();
			if (_isUploaderBusyProcHolder != null) _isUploaderBusyProcHolder.Clear();
			if (_getUploadItemsNumberProcHolder != null) _getUploadItemsNumberProcHolder.Clear();
			if (_getUploadItemIdByIndexProcHolder != null) _getUploadItemIdByIndexProcHolder.Clear();
			if (_getUploadItemPropertyProcHolder != null) _getUploadItemPropertyProcHolder.Clear();
			if (_deleteUploadItemProcHolder != null) _deleteUploadItemProcHolder.Clear();
			if (_deleteAllUploadItemsProcHolder != null) _deleteAllUploadItemsProcHolder.Clear();
			if (_setUploadCallbackProcHolder != null) _setUploadCallbackProcHolder.Clear();
			if (_getFileMimeTypeProcHolder != null) _getFileMimeTypeProcHolder.Clear();
		}

		private String _GetDllPath()
		{
			// The library is looked for first in the common library folder that FileUtils
			// resolves.
			String szPath = Path.Combine(FileUtils.GetDvsPath(FileUtils.DvsFolderType.CommonLib), "FreeUploaderForFacebook.dll");
			// When the file is not there, the bare file name is used, and LoadLibrary then
			// resolves it through the Windows DLL search order.
			if (!File.Exists(szPath))
				szPath = "FreeUploaderForFacebook.dll";
			return szPath;
		}

		/// <summary>
		/// File.Exists resolves a bare name against the current directory rather than the DLL
		/// search path. So when the file is missing from the common folder, this check passes only
		/// if the file sits in the current directory.
		/// </summary>
		private void _CheckForDependLibs()
		{
			String szDllPath = _GetDllPath();
			if (!File.Exists(szDllPath))
				throw new UploadEngineException(0, 12, "Dependent library not found " + szDllPath + ".");
		}
	}
}
