/*
 * Turns an upload result code into advice text for the user, using two lookup tables filled once
 * in the static constructor. TranslateUploadResult picks a table by its flag and returns the
 * matching message, or an empty string when the code has no entry.
 */
using System;
using System.Collections.Generic;
using DVDVideoSoft.Utils.UploadTypes;
namespace FreeUploaderForFacebook {
	public class Constants {
		/// <summary>
		/// Holds nine result codes. Dictionary.Add throws on a repeated key, so each code appears
		/// at most once.
		/// </summary>
		static Dictionary<UploadResult, String> _replaceErrors;
		/// <summary>
		/// Holds only four codes, with the same English text as the full table.
		/// </summary>
		static Dictionary<UploadResult, String> _replaceErrorsLocalized;
		static Constants() {
			_replaceErrors = new Dictionary<UploadResult, string>();
			_replaceErrorsLocalized = new Dictionary<UploadResult, string>();

			_replaceErrors.Add(UploadResult.NoInternetConnect, "Check the Internet Connection.");
			_replaceErrors.Add(UploadResult.InvalidLogin, "Check your login credentials.");
			_replaceErrors.Add(UploadResult.InvalidParam, "Check your login credentials and link provided for sharing.");
			_replaceErrors.Add(UploadResult.Cancelled, "You have canceled the upload.");
			_replaceErrors.Add(UploadResult.IOError, "Check for some other application running which has locked the file.");
			_replaceErrors.Add(UploadResult.UnknownMediaType, "Uploader supports limited formats, try with supported format and check your login credentials.");
			_replaceErrors.Add(UploadResult.OutOfMemory, "Please retry to upload file. Optionally you can configure your Upload account again.");
			_replaceErrors.Add(UploadResult.RetryNumberExceeded, "Please close this dialog and retry your upload.");
			_replaceErrors.Add(UploadResult.UnknownError, "Please retry to upload file. Optionally you can configure your Upload account again.");

			_replaceErrorsLocalized.Add(UploadResult.InvalidLogin, "Check your login credentials.");
			_replaceErrorsLocalized.Add(UploadResult.OutOfMemory, "Please retry to upload file. Optionally you can configure your Upload account again.");
			_replaceErrorsLocalized.Add(UploadResult.Cancelled, "You have canceled the upload.");
			_replaceErrorsLocalized.Add(UploadResult.RetryNumberExceeded, "Please close this dialog and retry your upload.");
		}

		public static string TranslateUploadResult(UploadResult error, bool localized) {
			Dictionary<UploadResult, String> replaceErrors = null;
			if(!localized) {
				replaceErrors = _replaceErrors;
			} else {
				replaceErrors = _replaceErrorsLocalized;
			}
			if(replaceErrors.ContainsKey(error)) {
				return replaceErrors[error];
			} else {
				// With localized true, NoInternetConnect lands here because that code is only in
				// the full table, so callers must handle an empty string.
				return String.Empty;
			}
		}
	}
}
