/*
 * Handles the main window's user-interface events for a list of files to upload: logging out,
 * editing the selected entry's title and description, removing, clearing, reordering, exporting
 * and importing list entries, and opening the settings dialog. Most list handlers wrap their
 * changes in BeginUpdate/EndUpdate on fileListView. The handlers that change the number of items
 * then call layoutAdjuster.UpdateBackgroundImage and UpdateControls so the rest of the window
 * follows the list. Login state lives in isLoggedIn, which is cleared under syncLock, and a logout
 * always leads to LoginUser. Settings and proxy credentials pass through provider values and
 * dialogs inherited from DvsMain.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.AppFxApi.Defs;
using DVDVideoSoft.Controls;
using DVDVideoSoft.DialogForms;
using DVDVideoSoft.Resources;
using DVDVideoSoft.Utils;
using DVDVideoSoft.Utils.UploadTypes;
using Resources.Interop;

namespace FreeUploaderForFacebook
{
    #region Main
    public partial class Main : DvsMain
    {
        /// <summary>
        /// Errors from the engine's logout are only logged, so the local state reset and the new
        /// login prompt below run whether or not UserLogout succeeded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void logoutButton_Click (object sender, EventArgs e)
        {
            try
            {
                this.uploadEngine.UserLogout();
            }
            catch (Exception ex) 
            {
                if (Log.IsErrorEnabled)
                {
                    Log.Error("btnLogout_Click() - " + ex.ToString());
                }
            }

            if (Log.IsTraceEnabled)
            {
                Log.Trace("IsEnabled = false");
            }

            // The flag is cleared under syncLock before LoginUser is called, so the login that
            // follows starts from a logged-out state.
            lock (this.syncLock)
            {
                this.isLoggedIn = false;
            }
            this.LoginUser();
        }

        #region Timers
        /// <summary>
        /// Stopping and restarting refreshTimer resets its countdown, so a quick run of selection
        /// changes pushes the next refreshTimer_Tick, and with it SetConnectionStatus, back until a
        /// full interval has passed since the last change.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void fileListView_SelectedIndexChanged (object sender, EventArgs e)
        {
            refreshTimer.Stop();
            refreshTimer.Start();
            fileListView.Refresh(false);
        }
        #endregion

        #region UI Events
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void refreshTimer_Tick (object sender, EventArgs e)
        {
            SetConnectionStatus();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void fileListView_Leave (object sender, EventArgs e)
        {
            // The default-button highlight is dropped only when focus has moved off removeButton.
            if (this.ActiveControl != removeButton)
            {
                removeButton.NotifyDefault(false);
            }
        }

        #region lvMain_ItemChecked
        /// <summary>
        /// Edits go straight into the UploadInfo of the selected entry, and with no selection
        /// (GetSelectedUploadInfo returns null) the text is dropped. The cast means these handlers
        /// must only be attached to TextBox controls, or an InvalidCastException is thrown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDescriptionChanged (object sender, EventArgs e)
        {
            UploadInfo uploadInfo;
            if ((uploadInfo = GetSelectedUploadInfo()) != null)
            {
                uploadInfo.Desc = ((TextBox)sender).Text;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnTitleChanged (object sender, EventArgs e)
        {
            UploadInfo uploadInfo;
            if ((uploadInfo = GetSelectedUploadInfo()) != null)
            {
                uploadInfo.Title = ((TextBox)sender).Text;
            }
        }
        #endregion

        /// <summary>
        /// Each Remove shrinks SelectedItems, so the count is captured first and index 0 is removed
        /// that many times. For example, three selected items lead to three removals of
        /// SelectedItems[0].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveSelectedItems (object sender, EventArgs e)
        {
            fileListView.BeginUpdate();
            int count = fileListView.SelectedItems.Count;
            for (int i = 0; i < count; i++)
            {
                fileListView.SelectedItems[0].Remove();
            }
            fileListView.EndUpdate();
            // If the list still has focus and a focused item, that item is selected again.
            // Otherwise the last item is focused and selected, for example index 4 when five items
            // remain. With an empty list nothing is selected.
            if (fileListView.Focused && fileListView.FocusedItem != null)
            {
                fileListView.FocusedItem.Selected = true;
                fileListView.FocusedItem.EnsureVisible();
            }
            else if (fileListView.Items.Count != 0)
            {
                fileListView.Items[fileListView.Items.Count - 1].Focused = true;
                fileListView.Items[fileListView.Items.Count - 1].Selected = true;
            }
            fileListView.Focus();
            layoutAdjuster.UpdateBackgroundImage();
            UpdateControls();
        }

        #region menuItemFileDelete
        /// <summary>
        /// Remove is enabled only when exactly one item is selected. Export, clear and move down
        /// all copy exportMenuItem.Enabled, so they are enabled exactly when the list has at least
        /// one item.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateMenuState (object sender, CancelEventArgs e)
        {
            removeMenuItem.Enabled = fileListView.SelectedItems.Count == 1;
            exportMenuItem.Enabled = fileListView.Items.Count > 0;
            clearMenuItem.Enabled = exportMenuItem.Enabled;
            moveDownMenuItem.Enabled = exportMenuItem.Enabled;
        }
        #endregion
        #endregion
        #region File
        #region menuItemFileClear
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ClearList (object sender, EventArgs e)
        {
            fileListView.Items.Clear();
            layoutAdjuster.UpdateBackgroundImage();
            UpdateControls();
        }
        #endregion

        #region menuItemFileSaveas
        /// <summary>
        /// Each item's text is appended through a format string loaded from resources. The text is
        /// built before the dialog opens, and if the user cancels nothing is written. StreamWriter
        /// replaces any existing file at the chosen path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExportListToFile (object sender, EventArgs e)
        {
            int num = fileListView.Items.Count;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < num; i++) 
            {
                sb.AppendFormat(ResourceLoader.DecryptString(2568), fileListView.Items[i].Text);
            }
            if (exportDialog.ShowDialog(this) == DialogResult.OK)
            {
                using (StreamWriter writer = new StreamWriter(exportDialog.FileName))
                {
                    writer.Write(sb.ToString());
                }
            }
        }
        #endregion
        #region menuItemFileLoad
        /// <summary>
        /// The current list is cleared only after the user confirms a file. Each line goes to
        /// AddItemToList, and reading stops at the first empty line, so lines after a blank one are
        /// never added.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ImportListFromFile (object sender, EventArgs e)
        {
            if (importDialog.ShowDialog(this) == DialogResult.OK)
            {
                ClearList(sender, e);
                using (TextReader reader = new StreamReader(importDialog.FileName))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (string.IsNullOrEmpty(line))
                            break;
                        AddItemToList(line);
                    }
                }
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// The whole move is refused when the first selected index is 0, so no item is pushed past
        /// the top. Each selected item trades places with the item above it through clones. For
        /// example, with index 3 selected, items 3 and 2 are swapped and index 2 ends up focused,
        /// selected and scrolled into view.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MoveSelectedItemsUp (object sender, EventArgs e)
        {
            fileListView.BeginUpdate();
            if (fileListView.SelectedIndices.Count != 0 && fileListView.SelectedIndices[0] < 1)
            {
                fileListView.EndUpdate();
                return;
            }
            foreach (int index in fileListView.SelectedIndices)
            {
                ListViewItem item = fileListView.Items[index].Clone() as ListViewItem;
                fileListView.Items[index] = fileListView.Items[index - 1].Clone() as ListViewItem;
                fileListView.Items[index - 1] = item;
                fileListView.Refresh();
                fileListView.Items[index].Selected = false;
                fileListView.Items[index - 1].Focused = true;
                fileListView.Items[index - 1].Selected = true;
                fileListView.Items[index - 1].EnsureVisible();
            }
            fileListView.EndUpdate();
        }

        /// <summary>
        /// The move is refused when the last selected index is greater than Items.Count - 2. With
        /// six items, selecting index 5 blocks the move, while index 4 is allowed. The loop runs
        /// from the last selected index to the first, so each lower item has already moved down
        /// before the item above it swaps into its old place.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MoveSelectedItemsDown (object sender, EventArgs e)
        {
            fileListView.BeginUpdate();
            int count = fileListView.SelectedIndices.Count;
            if (count != 0 && fileListView.SelectedIndices[count - 1] > fileListView.Items.Count - 2)
            {
                fileListView.EndUpdate();
                return;
            }
            for (int i = count - 1; i >= 0; i--)
            {
                int index = fileListView.SelectedIndices[i];
                ListViewItem item = fileListView.Items[index].Clone() as ListViewItem;
                fileListView.Items[index] = fileListView.Items[index + 1].Clone() as ListViewItem;
                fileListView.Items[index + 1] = item;
                fileListView.Refresh();
                fileListView.Items[index].Selected = false;
                fileListView.Items[index + 1].Focused = true;
                fileListView.Items[index + 1].Selected = true;
                fileListView.Items[index + 1].EnsureVisible();
            }
            fileListView.EndUpdate();
        }

        #region menuItemOptionsSettings
        /// <summary>
        /// The provider is filled with the version, the available themes, the current theme name
        /// (empty when themeLoader is null), the culture and a log level read from the registry
        /// before the settings form is shown. Only on OK are the values written back and the proxy
        /// checked again through CheckProxy(true).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowSettings (object sender, EventArgs e)
        {
            GetProvider().@set(PN.VersionStr.ToString(), versionStr);
            GetProvider().@set(PN.AvailableThemes.ToString(), availableThemes);
            GetProvider().@set(PN.CurrentTheme.ToString(), themeLoader != null ? themeLoader.Name : "");
            GetProvider().@set(PN.CurrentCulture.ToString(), locMgr.CurrentCulture);
            GetProvider().@set(PN.VersionStr.ToString(), versionStr);
            GetProvider().@set(PN.LogLevel.ToString(), Regedit.ReadInt(false, Programs.DVS_REG_ROOT + PN.Logger.ToString(), PN.LogLevel.ToString(), 4));
            GetSettingsForm();
            if (GetSettingsForm().ShowModal(GetProvider()) == DialogResult.OK)
            {
                WriteProviderValues();
                CheckProxy(true);
            }
        }
        #endregion

        /// <summary>
        /// The current user name, password and remember flag are passed by reference so the
        /// authentication form can replace them with what the user enters. The method returns true
        /// for any result other than Cancel.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool AskAboutProxyLogin(ref bool bRememberPasswd, ref string userName, ref string passwd, string proxyServer)
        {
            AuthenticationForm authenticationForm = new AuthenticationForm(this);
            return DialogResult.Cancel != authenticationForm.ShowAuthenticationForm(ref userName, ref passwd, proxyServer, ref bRememberPasswd);
        }

        /// <summary>
        /// Proxy settings are written to the registry first, and the remaining provider values are
        /// then written by the base implementation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void WriteProviderValues()
        {
            this.WriteProxySettingsToRegistry();
            base.WriteProviderValues();
        }
    }
    #endregion
}
