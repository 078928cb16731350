/*
 * Declares the constants and types shared with a native upload library named by DllName. It holds
 * numeric property keys for upload items, enums for an item's type and status, and a callback
 * structure of cdecl delegates. Through those delegates the native side reports batch start, end
 * and failure, per-file progress and login results. A structure groups one item's four error
 * codes. UploadItemProperty takes its numbers from Properties, so a change to a key moves both.
 */
using System;
using System.Runtime.InteropServices;

namespace FreeUploaderForFacebook
	{
	public class UploadEngineDefs
		{
		/// <summary>
		/// Kept as a const so it can appear in attribute arguments such as DllImport, which accept
		/// only compile-time constants.
		/// </summary>
		public const string DllName = "facebook_upl.dll";

		/// <summary>
		/// Keys are long values; the sequence runs 20 to 29, skips 30 and resumes at 31.
		/// </summary>
		public abstract class Properties
			{
			public const long ItemType		= 20;
			public const long ItemStatus	= 21;
			public const long FilePath		= 22;
			public const long Title			= 23;
			public const long Description	= 24;
			public const long Mime			= 25;
			public const long FacebookId	= 26;
			public const long FacebookPostId= 27;		
			public const long SystemErrorCode=	28;
			public const long CustomErrorCode=	29;

			public const long FacebookErrorCode		= 31;
			public const long FacebookSubErrorCode	= 32;

			public const long ItemOrder		= 33;			
			public const long FileSize		= 34;
			}
		
		/// <summary>
		/// The item properties by name, with the numbers of Properties.
		/// </summary>
		public enum UploadItemProperty
			{
			/// <summary>
			/// Each member casts a long constant to int; as a constant conversion it is checked at
			/// compile time, so a key outside the int range would stop the build.
			/// </summary>
			Type				= (int)Properties.ItemType,
			Status				= (int)Properties.ItemStatus,
			FilePath			= (int)Properties.FilePath,
			Title				= (int)Properties.Title,
			Description			= (int)Properties.Description,
			Mime				= (int)Properties.Mime,
			FacebookId			= (int)Properties.FacebookId,
			FacebookPostId		= (int)Properties.FacebookPostId,
			FacebookErrorCode	= (int)Properties.SystemErrorCode,
			CustomError			= (int)Properties.CustomErrorCode,
			FacebookError		= (int)Properties.FacebookErrorCode,
			FacebookSubCode		= (int)Properties.FacebookSubErrorCode,
			FileSize			= (int)Properties.FileSize,
			};

		public enum UploadItemStatus
			{
			/// <summary>
			/// Zero is the default value of any uninitialized enum field, so a status that was
			/// never set reads as Unknown.
			/// </summary>
			Unknown		= 0,
			Pending		= 1,
			InProcess	= 2,
			Processed	= 3,
			Failed		= 4,
			};

		public enum UploadItemType
			{
			/// <summary>
			/// As with the status enum, Unknown at zero is what a default-initialized value reads
			/// as.
			/// </summary>
			Unknown		= 0,
			Video		= 1,
			Photo		= 2,
			};

		/// <summary>
		/// Sequential layout keeps the nine delegate fields in declaration order, so reordering
		/// them changes which callback sits at each position the native side reads.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct FileUploadCallback
			{
			public event FilesUploadStarted_EventHandler	filesUploadStarted;
			public event FilesUploadComplete_EventHandler	filesUploadComplete;
			public event FilesUploadFailed_EventHandler		filesUploadFailed;
			public event FileUploadStarted_EventHandler		fileUploadStarted;
			public event FileUploadProgressChanged_EventHandler fileUploadProgressChanged;
			public event FileUploadComplete_EventHandler	fileUploadComplete;
			public event FileUploadFailed_EventHandler		fileUploadFailed;
			public event UserLoginStarted_EventHandler		userLoginStarted;
			public event UserLoginComplete_EventHandler		userLoginComplete;
			}

		/// <summary>
		/// Cdecl makes the caller clean the stack; a mismatch with the native caller's convention
		/// would unbalance the stack on every callback.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void FilesUploadStarted_EventHandler();

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void FilesUploadComplete_EventHandler();

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void FilesUploadFailed_EventHandler(UInt32 systemErrorCode, UInt32 customErrorCode);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void FileUploadStarted_EventHandler(UInt64 itemId);

		/// <summary>
		/// progress arrives as a 32-bit float together with the item id it refers to.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void FileUploadProgressChanged_EventHandler(UInt64 itemId, float progress);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void FileUploadComplete_EventHandler(UInt64 itemId);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void FileUploadFailed_EventHandler(UInt64 itemId, UInt32 systemErrorCode, UInt32 customErrorCode);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void UserLoginStarted_EventHandler();

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void UserLoginComplete_EventHandler(UInt32 systemErrorCode, UInt32 customErrorCode);

		/// <summary>
		/// Holds four unsigned 32-bit codes whose names follow the system, custom, Facebook and
		/// Facebook sub-error properties.
		/// </summary>
		public struct UploadItemError
			{ 
			public UInt32 systemError;
			public UInt32 customError;
			public UInt32 facebookError;
			public UInt32 facebookSubError;
			}
		};
	};
