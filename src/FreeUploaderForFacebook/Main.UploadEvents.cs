/*
 * Upload handling for the main form. Upload engine callbacks go through thin private forwarders to
 * core methods that update the UI. Lookup helpers search the current task's items and results by
 * id. Overall progress is computed by weighting each engine item by its file size, and upload
 * result codes are mapped to user-facing messages. Once the form is shown, the title is set and a
 * timer starts a single deferred proxy check.
 */
using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using DVDVideoSoft.Utils;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.Resources;
using DVDVideoSoft.DialogForms;
using DVDVideoSoft.Utils.UploadTypes;

namespace FreeUploaderForFacebook
{
	public partial class Main : DvsMain
	{
		#region Methods

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EnableButtons(bool bEnable)
		{
			// Toggles every top-level control, then sets the log-out and upload buttons explicitly.
			foreach (Control c in this.Controls)
				c.Enabled = bEnable;

			this.SetButtonsEnabled(bEnable);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetButtonsEnabled(bool bEnable)
		{
			this.logoutButton.Enabled = bEnable;
			this.uploadButton.Enabled = bEnable;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StopUpload()
		{
			StopUploadCore();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ResetUploadState()
		{
			ResetUploadStateCore();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnUploadRateChanged(uint itemsCompleted, uint itemsCount)
		{
			ReportProgressToUi(itemsCompleted, itemsCount);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Uploader_OnFileUploadStarted(ulong itemId)
		{
			MarkResultSuccess(itemId);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnUploadProgress(ulong itemId, float progressPercents)
		{
			UpdateUploadProgress(itemId, progressPercents);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnUploadItemChanged(ulong itemId)
		{
			UpdateUploadItem(itemId);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnUploadDataSent(ulong itemId, uint bytesSent, uint bytesTotal)
		{
			UpdateUploadDataSent(itemId, bytesSent, bytesTotal);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnUploadCompleted()
		{
			HandleUploadCompleted();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnUploadStatusUpdated(uint itemsCompleted, uint itemsCount)
		{
			UpdateUploadStatus(itemsCompleted, itemsCount);
		}

		/// <summary>
		/// Linear search over currentTask.Items that returns the index of the first match, or -1
		/// when the id is absent, so callers must check for -1 before indexing.
		/// </summary>
		int FindItemIndexById(ulong id)
		{
			for (int i = 0; i < currentTask.Items.Count; i++)
			{
				if (currentTask.Items[i].Id == id)
					return i;
			}

			return -1;
		}

		/// <summary>
		/// Returns the first result in currentTask.Results with this id, or null when none matches.
		/// </summary>
		UploadResultInfo FindResultById(ulong id)
		{
			foreach (UploadResultInfo res in currentTask.Results)
			{
				if (res.Id == id)
				{
					return res;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the first item in currentTask.Items with this id, or null when none matches.
		/// </summary>
		UploadInfo FindItemById(ulong id)
		{
			foreach (UploadInfo ui in currentTask.Items)
			{
				if (ui.Id == id)
					return ui;
			}

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private float CalculateItemProgress(ulong itemId, float itemProgressPercents)
		{
			// With no open engine the method reports 0 and makes no further engine calls.
			if (!uploadEngine.IsOpened())
				return 0.0f;

			// fTotal sums the sizes of all items; fDone collects the finished share of those
			// bytes.
			float fTotal = 0;
			float fDone = 0;
			float fDonePercents = 0;

			try
			{
				for (int i = 0; i < uploadEngine.GetUploadItemsNumber(); i++ )
				{
					ulong idd = uploadEngine.GetUploadItemIdByIndex(i);
					fTotal += uploadEngine.GetUploadItemFileSize(idd);
				}

				for (int i = 0; i < uploadEngine.GetUploadItemsNumber(); i++)
				{
					ulong idd = uploadEngine.GetUploadItemIdByIndex(i);

					if (idd == itemId)
					{
						// The item being reported counts by its fraction. For example, with sizes
						// 100 and 300 where the first is Processed and the second is at 50%, fDone
						// = 100 + 150 = 250 of 400, which gives 62.5.
						fDone += uploadEngine.GetUploadItemFileSize(idd) * itemProgressPercents / 100.0f;

						continue;
					}

					// Other items count in full once they are Processed or Failed, so failed files
					// still advance overall progress; pending items add nothing.
					UploadEngineDefs.UploadItemStatus stat = uploadEngine.GetUploadItemStatus(idd);

					if (stat == UploadEngineDefs.UploadItemStatus.Processed ||
						stat == UploadEngineDefs.UploadItemStatus.Failed)
					{
						fDone += uploadEngine.GetUploadItemFileSize(idd);
					}
				}
			}
			catch (Exception)
			{
			}

			// A zero total, such as an empty list or all zero-size files, leaves the result at 0
			// and avoids division by zero.
			if (fTotal > 0)
				fDonePercents = fDone * 100.0f / fTotal;

			// Clamps the result so it never reports more than 100.
			if (fDonePercents > 100)
				return 100;

			return fDonePercents;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string UploadResultToString(UploadResult value)
		{
			switch (value)
			{
				case UploadResult.InvalidLogin:
					return CommonData.InvalidLoginPassword;

				case UploadResult.OutOfMemory:
					return CommonData.FileTooLarge;

				case UploadResult.ExceedsLimits:
					return CommonData.VideoFileSizeExceedsLimits;

				// NetworkError and WebError share one message, and any value not listed falls
				// through to the generic text.
				case UploadResult.NetworkError:
				case UploadResult.WebError:
					return CommonData.ConnectionError;

				case UploadResult.Cancelled:
					return CommonData.Cancelled;

				case UploadResult.UnknownMediaType:
					return CommonData.UnsupportedFileFormat;

				case UploadResult.RetryNumberExceeded:
					return "All retry attempts were consumed, cannot recover after network failure.";

				default:
					return "Unknown Error.";
			}
		}

		#endregion

		#region Event Handlers

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Main_Shown(object sender, EventArgs e)
		{
			this.Text = getAppTitleWithVersion();
			// The proxy check is deferred to the timer so it runs after the form has appeared
			// rather than inside Shown.
			this.proxyCheckTimer.Start();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void proxyCheckTimer_Tick(object sender, EventArgs e)
		{
			// Stopping the timer before the check makes each Start produce exactly one proxy
			// check.
			this.proxyCheckTimer.Stop();
			this.CheckProxy(true);
		}

		#endregion
	}
}
