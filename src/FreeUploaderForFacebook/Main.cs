/*
 * Builds and runs an upload task on the main form from the files in the file list view.
 * StartUploadTask resets the engine and the shared result lists, reads the proxy settings, and
 * queues each file with the engine. It then starts the engine at the first file that queued. Done
 * runs on the UI thread when an upload finishes, is cancelled or fails to start: it marks
 * cancelled items, fills in post URLs and shows the results. Callbacks from other threads reach
 * the form through Invoke.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.Resources;
using DVDVideoSoft.Utils;
using DVDVideoSoft.Utils.UploadTypes;
using Resources.Interop;
using Defs = DVDVideoSoft.AppFxApi.Defs;

namespace FreeUploaderForFacebook
{
    public partial class Main : DvsMain
    {
        private void StartUploadTask()
        {
            int iIndex;

            Log.Debug(ResourceLoader.DecryptString(892));

            // When authorization is required and the proxy check fails, it returns before any
            // state is reset, so a previous task's lists stay as they were.
            if (bAuthRequired && !CheckProxy(true))
                return;

            lock (syncLock)
            {
                isLoggedIn = false;
            }

            // The engine queue and the info list are emptied first so that entries from an earlier
            // run cannot mix with this one.
            uploadEngine.DeleteAllUploadItems();

            m_lstUploadInfo.Clear();

            for (iIndex = 0; iIndex < fileListView.Items.Count; iIndex++)
            {
                // Each row's Tag holds its UploadInfo, so the task's item order is the list view's
                // row order; Results below is indexed to match.
                m_lstUploadInfo.Add((UploadInfo)fileListView.Items[iIndex].Tag);
            }

            postResults.Clear();

            progressForm.SetPosition(false, FormStartPosition.CenterParent, 0, 0);
            progressForm.SetCaptionBase(CommonData.Uploading, true);

            DVDVideoSoft.Utils.NetUtils.ProxyConfiguration proxyConfig = (DVDVideoSoft.Utils.NetUtils.ProxyConfiguration)GetProvider().get<int>(Defs.CommonPN.UseProxy.ToString(), 0);

            bool bUseProxy = proxyConfig != DVDVideoSoft.Utils.NetUtils.ProxyConfiguration.NoProxy;

            string ProxyIP;

            // A system proxy takes its address and port from the system-proxy settings; any other
            // mode uses the manually entered ones.
            if (proxyConfig == DVDVideoSoft.Utils.NetUtils.ProxyConfiguration.SystemProxy)
                ProxyIP = GetProvider().getString(Defs.PN.SystemProxyAddress.ToString());
            else
                ProxyIP = GetProvider().getString(Defs.PN.ProxyAddress.ToString());

            string ProxyPort;

            if (proxyConfig == DVDVideoSoft.Utils.NetUtils.ProxyConfiguration.SystemProxy)
                ProxyPort = GetProvider().getString(Defs.PN.SystemProxyPort.ToString());
            else
                ProxyPort = GetProvider().getString(Defs.PN.ProxyPort.ToString());

            int iProxyPort;
            // If the port text does not parse, iProxyPort stays 0.
            int.TryParse(ProxyPort, out iProxyPort);
            // Credentials are read only when proxy auth is enabled and a proxy address exists;
            // otherwise both are empty strings.
            bool bProxyAuth = GetProvider().getBool(Defs.PN.EnableProxyAuth.ToString()) && !FUt.IsNullOrEmpty(ProxyIP);
            string ProxyUser = bProxyAuth ? GetProvider().getString(Defs.PN.ProxyUserName.ToString()) : "";
            string ProxyPassword = bProxyAuth ? GetProvider().getString(Defs.PN.ProxyPassword.ToString()) : "";

            currentTask = new UploadTask(m_lstUploadInfo, postResults, appId, appId, sessionKey, bUseProxy, ProxyIP, iProxyPort, ProxyUser, ProxyPassword);

            progressForm.DisplayMode = ProgressDisplayMode.ProgressSimple;
            progressForm.MarqueeMode = false;

            changeProgressState(UIProgressState.Indeterminate);

            m_iCurrentUploadingItemIndex = -1;
            cancelled = false;

            // One placeholder result marked UnknownError is added per item, so Results[i] always
            // lines up with Items[i] for the loops that follow.
            for (iIndex = 0; iIndex < currentTask.Items.Count; iIndex++)
            {
                UploadResultInfo oFriendUploadResultInfo = new UploadResultInfo();
                oFriendUploadResultInfo.Id = 0;
                oFriendUploadResultInfo.FileName = ResourceLoader.DecryptString(920);
                oFriendUploadResultInfo.URL = "";
                oFriendUploadResultInfo.Result = UploadResult.UnknownError;

                currentTask.Results.Add(oFriendUploadResultInfo);
            }

            for (iIndex = 0; iIndex < currentTask.Items.Count; iIndex++)
            {
                UploadInfo uploadInfo = currentTask.Items[iIndex];
                UploadResultInfo resultInfo = currentTask.Results[iIndex];

                uploadInfo.Id = 0;
                uploadInfo.FileSize = 0;
                // The result is set to Success in advance; any exception in the try below sets it
                // back to UnknownError, so only files the engine accepted stay Success.
                resultInfo.Result = UploadResult.Success;
                resultInfo.FileName = Path.GetFileName(uploadInfo.FileName);

                try
                {
                    string strMimeType = uploadEngine.GetFileMimeType(uploadInfo.FileName);

                    // An empty MIME type is turned into an exception, which marks the item
                    // UnknownError.
                    if (FUt.IsNullOrEmpty(strMimeType))
                    {
                        throw new Exception(ResourceLoader.DecryptString(948));
                    }

                    ulong uFriendUploadId = 0;

                    // The engine method is chosen by substring match on the MIME type; a type that
                    // matches neither string throws and fails only this item.
                    if (strMimeType.IndexOf(ResourceLoader.DecryptString(994)) != -1)
                    {
                        uFriendUploadId =
                            uploadEngine.AddVideoToUploadIntoUserProfile(
                                uploadInfo.FileName,
                                uploadInfo.Title,
                                uploadInfo.Desc);
                    }
                    else
                        if (strMimeType.IndexOf(ResourceLoader.DecryptString(1010)) != -1)
                        {
                            uFriendUploadId =
                                uploadEngine.AddPhotoToUploadIntoUserProfile(
                                    uploadInfo.FileName,
                                    uploadInfo.Title,
                                    uploadInfo.Desc);
                        }
                        else
                        {
                            throw new Exception(ResourceLoader.DecryptString(1026));
                        }

                    uploadInfo.Id = uFriendUploadId;
                    resultInfo.Id = uFriendUploadId;

                    // A failure to read the size is ignored, and FileSize keeps the 0 set above.
                    try {
                        FileInfo fi = new FileInfo(uploadInfo.FileName);

                        uploadInfo.FileSize = fi.Length;
                    } catch {
				    // forget about this error
				}
                }
                catch (UploadEngineException)
                {
                    resultInfo.Result = UploadResult.UnknownError;
                }
                catch
                {
                    resultInfo.Result = UploadResult.UnknownError;
                }
            }

            // This finds the first queued item. Failed items before it are still added to the
            // progress list, so a run of Success, Success, Failed starts at index 0, while Failed,
            // Success starts at 1 after showing the failed file.
            for (iIndex = 0; iIndex < currentTask.Items.Count; iIndex++)
            {
                if (currentTask.Results[iIndex].Result == UploadResult.Success)
                {
                    m_iCurrentUploadingItemIndex = iIndex;
                    break;
                }

                ShowProcessingItem(currentTask.Items[iIndex]);
            }

            // Index -1 means no file queued, so the engine is never started and the form is reset
            // here.
            if (m_iCurrentUploadingItemIndex > -1)
            {
                try
                {
                    SetEngineProxy();
                    uploadEngine.StartUpload();

                    ShowProcessingItem(currentTask.Items[m_iCurrentUploadingItemIndex]);

                    progressForm.ShowProgressForm(null, false);
                }
                catch (Exception)
                {
                    // When StartUpload throws, Done runs straight away and reports the results;
                    // the progress form is not shown for an upload that never started.
                    Done();
                }
            }
            else
            {
                changeProgressState(UIProgressState.NoProgress);

                if (cancelled)
                {
                    OnUploadCancelled();

                    // With the index still -1, this loop marks every item Cancelled.
                    for (int i = m_iCurrentUploadingItemIndex + 1; i < currentTask.Items.Count; i++)
                    {
                        currentTask.Results[i].Result = UploadResult.Cancelled;
                    }
                }

                progressForm.HideAndClear();
            }

            Log.Debug(ResourceLoader.DecryptString(1072));
        }

        /// <summary>
        /// cancelled is set before Done runs so that Done marks the remaining items Cancelled.
        /// </summary>
        private void CancelUpload()
        {
            cancelled = true;

            uploadEngine.StopUpload();

            Done();
        }

        /// <summary>
        /// Any exception from the engine is logged and treated as not authorized, so this never
        /// throws.
        /// </summary>
        private bool CheckAuthorization()
        {
            bool iRetVal = false;

            try {
                iRetVal = uploadEngine.IsUserAuthorized();
                if (Log.IsTraceEnabled) Log.Trace(ResourceLoader.DecryptString(1100) + iRetVal);
            } catch(Exception e) {
                if (Log.IsErrorEnabled) Log.Error(ResourceLoader.DecryptString(1172) + e.ToString());
            }

            return iRetVal;
        }
 
        /// <summary>
        /// Login is attempted only when the user is not already authorized; its errors are logged
        /// and swallowed, and the caller gets no result.
        /// </summary>
        private void LoginUser()
        {
            if(CheckAuthorization() == false)
            {
                try
                {
                    if (Log.IsTraceEnabled) Log.Trace(ResourceLoader.DecryptString(1280));
                    uploadEngine.UserLogin();
                } catch(UploadEngineException e) {
                    Log.Error(ResourceLoader.DecryptString(1332)
                      + e.SystemError
                      + ResourceLoader.DecryptString(1394)
                      + e.CustomError
                      + ResourceLoader.DecryptString(1400)
                      + e.ToString());

                } catch(Exception e) {
                    Log.Error(ResourceLoader.DecryptString(1408) + e.ToString());
                }

                if (Log.IsTraceEnabled) Log.Trace(ResourceLoader.DecryptString(1456));
            } else {
                if (Log.IsTraceEnabled) Log.Trace(ResourceLoader.DecryptString(1214));
            }
        }

        /// <summary>
        /// The file name is shown in the progress form's current-item colour.
        /// </summary>
        private void ShowProcessingItem(UploadInfo info)
        {
            progressForm.AddProcessString(new ProcessingString(info.FileName, progressForm.GetColor(ProgressColorKind.Current)), false);
        }

        /// <summary>
        /// Called from another thread, this re-enters itself on the UI thread; on the UI thread it
        /// has no further effect.
        /// </summary>
        private void OnInvokeUploadResult()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new RefreshAction(OnInvokeUploadResult));
            }
        }

        /// <summary>
        /// Calls from other threads are marshalled to the UI thread with the current byte count and
        /// file size.
        /// </summary>
        private void ReportProgressToUi(uint cur, uint fileSize)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new ErrorHandler(ReportProgressToUi), new object[] { cur, fileSize });
                return;
            }
        }

        /// <summary>
        /// From another thread, Done re-invokes itself on the UI thread and blocks until it
        /// returns, so the work below runs only on the UI thread.
        /// </summary>
        private void Done()
        {
                if (this.InvokeRequired)
                {
                    this.Invoke(new NotifyHandler(Done));
                }
                else
                {
                    changeProgressState(UIProgressState.NoProgress);

                    if (cancelled)
                    {
                        OnUploadCancelled();

                        // Items after the current index are marked Cancelled. The current item and
                        // earlier ones keep their status, so cancelling during item 1 of 4 marks
                        // items 2 and 3.
                        for (int i = m_iCurrentUploadingItemIndex + 1; i < currentTask.Items.Count; i++)
                        {
                            currentTask.Results[i].Result = UploadResult.Cancelled;
                        }
                    }

                    progressForm.HideAndClear();

                    if (postResults != null && postResults.Count > 0)
                    {
                        StringBuilder sb = new StringBuilder();

                        for (int i = 0; i < postResults.Count; ++i)
                        {
                            // Results that already have a URL are skipped, so repeated runs of
                            // Done do not rebuild them.
                            if (!FUt.IsNullOrEmpty(postResults[i].URL))
                                continue;

                            string URL = uploadEngine.GetUploadItemFacebookId(postResults[i].Id);

                            // The id returned by the engine is trimmed, and a value that is empty
                            // after trimming leaves the URL unset.
                            if (!FUt.IsNullOrEmpty(URL))
                                URL = URL.Trim();

                            if (!FUt.IsNullOrEmpty(URL))
                            {
                                // The builder is reused across results and cleared each time, so
                                // each URL holds only the prefix and its own id.
                                sb.Remove(0, sb.Length);
                                sb.Append(ResourceLoader.DecryptString(1488));
                                sb.Append(URL);
                                postResults[i].URL = sb.ToString();
                            }
                        }
                    }

                    ShowUploadResults();
                }

                // we want to go straight to offer screen
                m_bShowOfferScreen = true;
        }

        /// <summary>
        /// Runs on the UI thread and marks the result with this upload id as Success; an id with no
        /// matching result changes nothing.
        /// </summary>
        private void MarkResultSuccess(ulong uploadId)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new ItemHandler(MarkResultSuccess), new object[] { uploadId });
                return;
            }

            UploadResultInfo uploadResult = FindResultById(uploadId);

            if (uploadResult != null)
            {
                uploadResult.Result = UploadResult.Success;
            }
        }
    }
}
