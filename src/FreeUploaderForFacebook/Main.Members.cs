/*
 * Keeps the main window's file list, sign-in state and upload progress in step with a native
 * upload engine. The constructor opens the engine and hands it a callback whose five handlers
 * report start, progress, per-item success or failure, and the end of the batch. Handlers the
 * engine calls re-run themselves on the UI thread through Invoke before touching any control. The
 * list's Enabled flag serves as the "not uploading" flag that UpdateControls and
 * SetConnectionStatus read. A batch runs from uploadButton_Click through StartUploadTask, and ends
 * in Done or in ShowUploadResults, which enables the window again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.Controls;
using DVDVideoSoft.DialogForms;
using DVDVideoSoft.Resources;
using DVDVideoSoft.Utils;
using DVDVideoSoft.Utils.UploadTypes;

namespace FreeUploaderForFacebook
{
    /// <summary>
    /// The main window's controls and state, its construction, and the handlers and steps that
    /// the other parts of Main call.
    /// </summary>
    public partial class Main : DvsMain
    {
        private IContainer components;
        private OpenFileDialog openFileDialog1;
        private ContextMenuStrip listContextMenuStrip;
        private ToolStripMenuItem addMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem moveDownMenuItem;
        private ToolStripMenuItem removeMenuItem;
        private ToolStripMenuItem clearMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem exportMenuItem;
        private ToolStripMenuItem importMenuItem;
        private ToolStripMenuItem moveUpMenuItem;
        private ToolStripMenuItem uploadMenuItem;
        private ToolStripMenuItem settingsMenuItem;
        private SaveFileDialog exportDialog;
        private OpenFileDialog importDialog;
        private Button moveUpButton;
        private Button moveDownButton;
        private Button uploadButton;
        private Button addButton;
        private Button removeButton;
        private Button settingsButton;
        private Button logoutButton;
        private Label lineLabel1;
        private Label lineLabel2;
        private Label titleLabel;
        private Label descriptionLabel;
        private TextBox titleTextBox;
        private TextBox descriptionTextBox;
        /// <summary>
        /// SetConnectionStatus stops this timer each time it reads the sign-in state.
        /// </summary>
        private Timer refreshTimer;
        private Timer proxyCheckTimer;
        private SkinListView fileListView;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;

        /// <summary>
        /// Opened in the constructor and closed in Main_FormClosed, so it lives as long as the
        /// window.
        /// </summary>
        private UploadEngineWrapper uploadEngine;
        // Kept in a field: the engine calls these delegates for as long as it is open.
        private UploadEngineDefs.FileUploadCallback uploadCallback;
        /// <summary>
        /// Guards isLoggedIn, which SetConnectionStatus writes under this lock.
        /// </summary>
        private object syncLock = new object();
        private bool isLoggedIn;
        private bool bAuthRequired = true;
        private List<UploadInfo> m_lstUploadInfo = new List<UploadInfo>();
        /// <summary>
        /// ShowUploadResults turns each entry into one line of the report.
        /// </summary>
        private List<UploadResultInfo> postResults = new List<UploadResultInfo>();
        /// <summary>
        /// Its Visible flag tells uploadButton_Click whether a batch was handed to the engine.
        /// </summary>
        private ProgressForm progressForm;
        private string appId;
        private string sessionKey;
        /// <summary>
        /// Its Items and Results lists share indexes: UpdateUploadItem reads Results[i] for
        /// Items[i].
        /// </summary>
        private UploadTask currentTask;
        /// <summary>
        /// -1 means no item is uploading; UpdateUploadItem moves it forward and
        /// ResetUploadStateCore puts it back.
        /// </summary>
        private int m_iCurrentUploadingItemIndex = -1;
        /// <summary>
        /// While set, HandleUploadCompleted skips Done; ResetUploadStateCore clears it.
        /// </summary>
        private bool cancelled;
        private bool m_bShowOfferScreen;
        private ColumnLayoutAdjuster layoutAdjuster;

        /// <summary>
        /// Throws UploadEngineException when the engine library is missing or does not load.
        /// </summary>
        public Main()
        {
            // Must run first, since every following line uses controls it creates.
            InitializeComponent();
            Icon = Properties.Resources.MainIcon;
            openFileDialog1.Multiselect = true;
            progressForm = new ProgressForm();
            progressForm.CancelClicked += delegate { CancelUpload(); };

            // Open runs before any callback or proxy is set on the engine; a missing or unloadable
            // engine throws out of the constructor.
            uploadEngine = new UploadEngineWrapper();
            uploadEngine.Open();
            // All five handlers are attached before the callback is handed to the engine below.
            uploadCallback.fileUploadStarted += Uploader_OnFileUploadStarted;
            uploadCallback.fileUploadProgressChanged += OnUploadProgress;
            uploadCallback.fileUploadComplete += OnUploadItemChanged;
            uploadCallback.fileUploadFailed += OnUploadItemFailed;
            uploadCallback.filesUploadComplete += OnUploadCompleted;
            uploadEngine.SetUploadCallback(uploadCallback);

            // Created before the first AddItemToList, which asks it to refresh the list's
            // background.
            layoutAdjuster = new ColumnLayoutAdjuster();
            SetLayoutAdjuster(layoutAdjuster);
            // With the list still empty, this leaves Upload, Remove and the move buttons off and
            // both text boxes empty.
            UpdateControls();
        }

        #region List
        private void AddFiles(object sender, EventArgs e)
        {
            // Cancel adds nothing; OK adds each chosen file in the dialog's order, since
            // Multiselect was set in the constructor.
            if (openFileDialog1.ShowDialog(this) == DialogResult.OK)
            {
                foreach (string fileName in openFileDialog1.FileNames)
                    AddItemToList(fileName);
            }
        }

        /// <summary>
        /// A row shows the path; its tag carries the upload's title, from the file name, and
        /// description.
        /// </summary>
        private void AddItemToList(string fileName)
        {
            UploadInfo uploadInfo = new UploadInfo();
            uploadInfo.FileName = fileName;
            // For example, "C:\clips\trip.mp4" gets the title "trip".
            uploadInfo.Title = Path.GetFileNameWithoutExtension(fileName);
            // No check for duplicates: adding the same path twice gives two rows, each with its
            // own UploadInfo.
            fileListView.Items.Add(fileName).Tag = uploadInfo;
            layoutAdjuster.UpdateBackgroundImage();
            UpdateControls();
        }

        /// <summary>
        /// The upload of the one selected row, or null unless exactly one row is selected.
        /// </summary>
        private UploadInfo GetSelectedUploadInfo()
        {
            // With two rows selected this gives null, so UpdateControls disables and empties both
            // text boxes.
            return fileListView.SelectedItems.Count == 1 ? (UploadInfo)fileListView.SelectedItems[0].Tag : null;
        }

        /// <summary>
        /// Buttons follow the selection and the boxes show the selected upload, while the window
        /// is not disabled for an upload.
        /// </summary>
        private void UpdateControls()
        {
            // Every control below stays off while the list is disabled for an upload.
            bool bIdle = fileListView.Enabled;
            UploadInfo uploadInfo = GetSelectedUploadInfo();
            // Remove and move need at least one selected row, and editing needs exactly one: with
            // two rows selected, Remove is on but the title box is off.
            removeButton.Enabled = moveUpButton.Enabled = moveDownButton.Enabled = bIdle && fileListView.SelectedItems.Count > 0;
            uploadButton.Enabled = bIdle && fileListView.Items.Count > 0;
            titleTextBox.Enabled = descriptionTextBox.Enabled = bIdle && uploadInfo != null;
            titleTextBox.Text = uploadInfo != null ? uploadInfo.Title : "";
            descriptionTextBox.Text = uploadInfo != null ? uploadInfo.Desc : "";
        }

        private void fileListView_Enter(object sender, EventArgs e)
        {
            // Tells Remove it is the default button, so it is drawn as one while the list has
            // focus.
            removeButton.NotifyDefault(true);
        }

        /// <summary>
        /// The context menu's items run the same handlers as the matching buttons.
        /// </summary>
        private void moveDownMenuItem_Click(object sender, EventArgs e)
        {
            MoveSelectedItemsDown(sender, e);
        }

        private void moveUpMenuItem_Click(object sender, EventArgs e)
        {
            MoveSelectedItemsUp(sender, e);
        }

        private void uploadMenuItem_Click(object sender, EventArgs e)
        {
            uploadButton_Click(sender, e);
        }

        private void settingsMenuItem_Click(object sender, EventArgs e)
        {
            ShowSettings(sender, e);
        }
        #endregion

        #region Window
        private void Main_Load(object sender, EventArgs e)
        {
            // The handle is passed as a 64-bit number so the engine's sign-in window can be
            // parented to this one; it is set before LoginUser runs.
            uploadEngine.SetParentWindowToLogin((ulong)Handle.ToInt64());
            LoginUser();
        }

        private void Main_Activated(object sender, EventArgs e)
        {
            // The sign-in state and the buttons are read again each time the window is activated.
            SetConnectionStatus();
        }

        private void Main_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Pairs with the Open in the constructor.
            uploadEngine.Close();
        }

        private void Main_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            Programs.OpenProgramPage(Programs.GetProgramPageUrlSubstring(GetType().Assembly.GetName().Name));
            // Marks the request as handled so it goes no further.
            hlpevent.Handled = true;
        }

        /// <summary>
        /// One refresh after a change: the sign-in state is read from the engine, and Log out
        /// needs a signed-in user.
        /// </summary>
        private void SetConnectionStatus()
        {
            refreshTimer.Stop();
            // The engine is queried outside the lock; only the store into isLoggedIn is locked, so
            // the lock is held briefly.
            bool bLoggedIn = CheckAuthorization();
            lock (syncLock)
            {
                isLoggedIn = bLoggedIn;
            }
            UpdateControls();
            // Set after UpdateControls, which leaves this button alone: Log out needs a signed-in
            // user and an idle list.
            logoutButton.Enabled = bLoggedIn && fileListView.Enabled;
        }
        #endregion

        #region Upload
        private void uploadButton_Click(object sender, EventArgs e)
        {
            LoginUser();
            // The window is disabled before the task starts; it is enabled again just below when
            // nothing started, or else by ShowUploadResults.
            EnableButtons(false);
            StartUploadTask();
            // With nothing handed to the engine no results come back, so the window is enabled here.
            if (!progressForm.Visible)
            {
                EnableButtons(true);
                SetConnectionStatus();
            }
        }

        /// <summary>
        /// The task's proxy goes to the engine: none, the one given, or the system's when no
        /// address is known.
        /// </summary>
        private void SetEngineProxy()
        {
            // Three cases: UseProxy off clears the proxy with an empty host and port 0. UseProxy
            // on with an empty ProxyServer uses the system proxy, even when a port is set.
            // Otherwise the task's address, port and sign-in are used.
            if (!currentTask.UseProxy)
                uploadEngine.SetNetProxy("", 0, "", "");
            else if (FUt.IsNullOrEmpty(currentTask.ProxyServer))
                uploadEngine.UseSystemNetProxy();
            else
                uploadEngine.SetNetProxy(currentTask.ProxyServer, currentTask.ProxyPort, currentTask.ProxyUser, currentTask.ProxyPassword);
        }

        private void UpdateUploadProgress(ulong itemId, float progressPercents)
        {
            // The engine may call from its own thread; Invoke re-runs this call on the UI thread
            // and blocks the caller until it is done. The same pattern is used by the handlers
            // below.
            if (this.InvokeRequired)
            {
                this.Invoke(new ItemProgressHandler(UpdateUploadProgress), new object[] { itemId, progressPercents });
                return;
            }

            // The cast to int drops the fraction, so 37.9 shows as 37.
            progressForm.Position = (int)CalculateItemProgress(itemId, progressPercents);
        }

        /// <summary>
        /// An item is done: the next queued one becomes the current item, and the rows up to it
        /// are shown.
        /// </summary>
        private void UpdateUploadItem(ulong itemId)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new ItemDoneHandler(UpdateUploadItem), new object[] { itemId });
                return;
            }

            // Walks the items after the finished one, showing each, and stops at the first whose
            // result is still Success. For example, item 0 finished, Results[1] UnknownError,
            // Results[2] Success: rows 1 and 2 are shown and index 2 becomes current.
            for (int i = FindItemIndexById(itemId) + 1; i < currentTask.Items.Count; i++)
            {
                ShowProcessingItem(currentTask.Items[i]);
                if (currentTask.Results[i].Result == UploadResult.Success)
                {
                    m_iCurrentUploadingItemIndex = i;
                    break;
                }
            }
        }

        private void OnUploadItemFailed(ulong itemId, uint systemErrorCode, uint customErrorCode)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new ItemErrorHandler(OnUploadItemFailed), new object[] { itemId, systemErrorCode, customErrorCode });
                return;
            }

            // The error is read back from the engine by item id for the log, rather than from the
            // two codes passed in.
            UploadEngineDefs.UploadItemError error = uploadEngine.GetUploadItemError(itemId);
            Log.Error("Upload of item " + itemId + " failed: system error " + error.systemError + ", custom error " + error.customError
                + ", network error " + error.facebookError + "/" + error.facebookSubError);

            UploadResultInfo uploadResult = FindResultById(itemId);
            // When no result matches the id, nothing is marked, but the list still moves on below.
            if (uploadResult != null)
            {
                // Every failure is recorded as UnknownError, whatever codes the engine gave.
                uploadResult.Result = UploadResult.UnknownError;
            }
            // Already on the UI thread here, so UpdateUploadItem runs directly.
            UpdateUploadItem(itemId);
        }

        private void UpdateUploadDataSent(ulong itemId, uint bytesSent, uint bytesTotal)
        {
            // A zero total gives 0 rather than a division by zero. The float multiply avoids uint
            // overflow: 50,000,000 bytes times 100 would pass uint's limit. For example, 512 of
            // 2048 bytes gives 25.
            UpdateUploadProgress(itemId, bytesTotal > 0 ? bytesSent * 100.0f / bytesTotal : 0);
        }

        private void UpdateUploadStatus(uint itemsCompleted, uint itemsCount)
        {
            ReportProgressToUi(itemsCompleted, itemsCount);
        }

        /// <summary>
        /// A cancelled upload has already been reported by CancelUpload.
        /// </summary>
        private void HandleUploadCompleted()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new CompletedHandler(HandleUploadCompleted));
                return;
            }

            // A cancelled batch ends here without Done.
            if (!cancelled)
                Done();
        }

        private void OnUploadCancelled()
        {
            Log.Debug("Upload cancelled");
        }

        private void StopUploadCore()
        {
            CancelUpload();
        }

        private void ResetUploadStateCore()
        {
            // The idle values: no current item and not cancelled.
            m_iCurrentUploadingItemIndex = -1;
            cancelled = false;
        }

        /// <summary>
        /// Reports each file: its link, or why it failed with the hint for that failure.
        /// </summary>
        private void ShowUploadResults()
        {
            StringBuilder sb = new StringBuilder();
            foreach (UploadResultInfo result in postResults)
            {
                // Each line is "name: link" on success, or "name: " followed by the result's text
                // and its hint.
                sb.Append(result.FileName + ": ");
                if (result.Result == UploadResult.Success)
                    sb.AppendLine(result.URL);
                else
                    sb.AppendLine(UploadResultToString(result.Result) + " " + Constants.TranslateUploadResult(result.Result, false));
            }
            // The same report is written to the log and shown to the user.
            Log.Info(CommonData.UploadResults + ":" + Environment.NewLine + sb.ToString());
            MessageBox.Show(this, sb.ToString(), CommonData.UploadResults);
            // MessageBox.Show returns only after the user closes it, so the window is enabled
            // again only after the report is read.
            EnableButtons(true);
            SetConnectionStatus();
        }
        #endregion
    }
}
