using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Drawing;
using System.Windows.Forms;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.Controls;
using Resources.Interop;

namespace FreeUploaderForFacebook
{
    public partial class Main : DvsMain
    {
        /// <summary>
        /// Builds all controls with layout suspended, so resource-applied sizes and positions get
        /// one layout pass at the end.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(Main));
            this.openFileDialog1 = new OpenFileDialog();
            this.listContextMenuStrip = new ContextMenuStrip(this.components);
            this.addMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.moveDownMenuItem = new ToolStripMenuItem();
            this.removeMenuItem = new ToolStripMenuItem();
            this.clearMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.exportMenuItem = new ToolStripMenuItem();
            this.importMenuItem = new ToolStripMenuItem();
            this.moveUpMenuItem = new ToolStripMenuItem();
            this.uploadMenuItem = new ToolStripMenuItem();
            this.exportDialog = new SaveFileDialog();
            this.importDialog = new OpenFileDialog();
            this.moveUpButton = new Button();
            this.moveDownButton = new Button();
            this.uploadButton = new Button();
            this.addButton = new Button();
            this.removeButton = new Button();
            this.settingsButton = new Button();
            this.lineLabel1 = new Label();
            this.lineLabel2 = new Label();
            this.logoutButton = new Button();
            this.titleTextBox = new TextBox();
            this.titleLabel = new Label();
            this.descriptionLabel = new Label();
            this.descriptionTextBox = new TextBox();
            this.refreshTimer = new Timer(this.components);
            this.fileListView = new SkinListView();
            this.columnHeader1 = new ColumnHeader();
            this.columnHeader2 = new ColumnHeader();
            this.proxyCheckTimer = new Timer(this.components);
            this.settingsMenuItem = new ToolStripMenuItem();
            this.listContextMenuStrip.SuspendLayout();
            this.SuspendLayout();

            this.listContextMenuStrip.Items.AddRange(new ToolStripItem[] {
                this.addMenuItem,
                this.toolStripSeparator1,
                this.moveDownMenuItem,
                this.removeMenuItem,
                this.clearMenuItem,
                this.toolStripSeparator2,
                this.exportMenuItem,
                this.importMenuItem,
                this.moveUpMenuItem,
                this.uploadMenuItem,
                this.settingsMenuItem });
            this.listContextMenuStrip.Name = ResourceLoader.DecryptString(3126);
            componentResourceManager.ApplyResources(this.listContextMenuStrip, ResourceLoader.DecryptString(3162));
            this.listContextMenuStrip.Opening += new CancelEventHandler(this.UpdateMenuState);

            this.addMenuItem.Name = ResourceLoader.DecryptString(3198);
            componentResourceManager.ApplyResources(this.addMenuItem, ResourceLoader.DecryptString(3230));
            this.addMenuItem.Click += new EventHandler(this.AddFiles);

            this.toolStripSeparator1.Name = ResourceLoader.DecryptString(3262);
            componentResourceManager.ApplyResources(this.toolStripSeparator1, ResourceLoader.DecryptString(3304));

            this.moveDownMenuItem.Name = ResourceLoader.DecryptString(3346);
            componentResourceManager.ApplyResources(this.moveDownMenuItem, ResourceLoader.DecryptString(3384));
            this.moveDownMenuItem.Click += new EventHandler(this.moveDownMenuItem_Click);

            this.removeMenuItem.Name = ResourceLoader.DecryptString(3422);
            componentResourceManager.ApplyResources(this.removeMenuItem, ResourceLoader.DecryptString(3454));
            this.removeMenuItem.Click += new EventHandler(this.RemoveSelectedItems);

            this.clearMenuItem.Name = ResourceLoader.DecryptString(3486);
            componentResourceManager.ApplyResources(this.clearMenuItem, ResourceLoader.DecryptString(3524));
            this.clearMenuItem.Click += new EventHandler(this.ClearList);

            this.toolStripSeparator2.Name = ResourceLoader.DecryptString(3562);
            componentResourceManager.ApplyResources(this.toolStripSeparator2, ResourceLoader.DecryptString(3604));

            this.exportMenuItem.Name = ResourceLoader.DecryptString(3646);
            componentResourceManager.ApplyResources(this.exportMenuItem, ResourceLoader.DecryptString(3682));
            this.exportMenuItem.Click += new EventHandler(this.ExportListToFile);

            this.importMenuItem.Name = ResourceLoader.DecryptString(3718);
            componentResourceManager.ApplyResources(this.importMenuItem, ResourceLoader.DecryptString(3772));
            this.importMenuItem.Click += new EventHandler(this.ImportListFromFile);

            this.moveUpMenuItem.Name = ResourceLoader.DecryptString(3826);
            componentResourceManager.ApplyResources(this.moveUpMenuItem, ResourceLoader.DecryptString(3890));
            this.moveUpMenuItem.Click += new EventHandler(this.moveUpMenuItem_Click);

            this.uploadMenuItem.Name = ResourceLoader.DecryptString(3954);
            componentResourceManager.ApplyResources(this.uploadMenuItem, ResourceLoader.DecryptString(4018));
            this.uploadMenuItem.Click += new EventHandler(this.uploadMenuItem_Click);

            this.exportDialog.DefaultExt = ResourceLoader.DecryptString(4082);
            componentResourceManager.ApplyResources(this.exportDialog, ResourceLoader.DecryptString(4094));

            componentResourceManager.ApplyResources(this.importDialog, ResourceLoader.DecryptString(4134));

            componentResourceManager.ApplyResources(this.moveUpButton, ResourceLoader.DecryptString(4174));
            this.moveUpButton.Name = ResourceLoader.DecryptString(4202);
            this.moveUpButton.Click += new EventHandler(this.MoveSelectedItemsUp);

            componentResourceManager.ApplyResources(this.moveDownButton, ResourceLoader.DecryptString(4230));
            this.moveDownButton.Name = ResourceLoader.DecryptString(4262);
            this.moveDownButton.Click += new EventHandler(this.MoveSelectedItemsDown);

            componentResourceManager.ApplyResources(this.uploadButton, ResourceLoader.DecryptString(4294));
            this.uploadButton.Name = ResourceLoader.DecryptString(4316);
            this.uploadButton.Click += new EventHandler(this.uploadButton_Click);

            componentResourceManager.ApplyResources(this.addButton, ResourceLoader.DecryptString(4338));
            this.addButton.Name = ResourceLoader.DecryptString(4370);
            this.addButton.Click += new EventHandler(this.AddFiles);

            componentResourceManager.ApplyResources(this.removeButton, ResourceLoader.DecryptString(4402));
            this.removeButton.Name = ResourceLoader.DecryptString(4430);
            this.removeButton.Click += new EventHandler(this.RemoveSelectedItems);

            componentResourceManager.ApplyResources(this.settingsButton, ResourceLoader.DecryptString(4458));
            this.settingsButton.Name = ResourceLoader.DecryptString(4482);
            this.settingsButton.Click += new EventHandler(this.ShowSettings);

            this.lineLabel1.BorderStyle = BorderStyle.Fixed3D;
            componentResourceManager.ApplyResources(this.lineLabel1, ResourceLoader.DecryptString(4506));
            this.lineLabel1.Name = ResourceLoader.DecryptString(4536);

            this.lineLabel2.BorderStyle = BorderStyle.Fixed3D;
            componentResourceManager.ApplyResources(this.lineLabel2, ResourceLoader.DecryptString(4566));
            this.lineLabel2.Name = ResourceLoader.DecryptString(4596);

            componentResourceManager.ApplyResources(this.logoutButton, ResourceLoader.DecryptString(4626));
            this.logoutButton.Name = ResourceLoader.DecryptString(4668);
            this.logoutButton.Click += new EventHandler(this.logoutButton_Click);

            componentResourceManager.ApplyResources(this.titleTextBox, ResourceLoader.DecryptString(4710));
            this.titleTextBox.Name = ResourceLoader.DecryptString(4732);
            this.titleTextBox.Leave += new EventHandler(this.OnTitleChanged);

            componentResourceManager.ApplyResources(this.titleLabel, ResourceLoader.DecryptString(4754));
            this.titleLabel.BackColor = Color.Transparent;
            this.titleLabel.Name = ResourceLoader.DecryptString(4790);

            componentResourceManager.ApplyResources(this.descriptionLabel, ResourceLoader.DecryptString(4826));
            this.descriptionLabel.BackColor = Color.Transparent;
            this.descriptionLabel.Name = ResourceLoader.DecryptString(4850);

            componentResourceManager.ApplyResources(this.descriptionTextBox, ResourceLoader.DecryptString(4874));
            this.descriptionTextBox.Name = ResourceLoader.DecryptString(4908);
            this.descriptionTextBox.Leave += new EventHandler(this.OnDescriptionChanged);

            this.refreshTimer.Tick += new EventHandler(this.refreshTimer_Tick);

            this.fileListView.Columns.AddRange(new ColumnHeader[] {
                this.columnHeader1,
                this.columnHeader2 });
            this.fileListView.ContextMenuStrip = this.listContextMenuStrip;
            this.fileListView.DrawBackgroundImage = true;
            this.fileListView.FullRowSelect = true;
            this.fileListView.HeaderStyle = ColumnHeaderStyle.None;
            componentResourceManager.ApplyResources(this.fileListView, ResourceLoader.DecryptString(4942));
            this.fileListView.Name = ResourceLoader.DecryptString(4966);
            this.fileListView.UseCompatibleStateImageBehavior = false;
            this.fileListView.View = View.Details;
            this.fileListView.SelectedIndexChanged += new EventHandler(this.fileListView_SelectedIndexChanged);
            this.fileListView.Enter += new EventHandler(this.fileListView_Enter);
            this.fileListView.Leave += new EventHandler(this.fileListView_Leave);

            componentResourceManager.ApplyResources(this.columnHeader1, ResourceLoader.DecryptString(4990));

            this.proxyCheckTimer.Tick += new EventHandler(this.proxyCheckTimer_Tick);

            this.settingsMenuItem.Name = ResourceLoader.DecryptString(5020);
            componentResourceManager.ApplyResources(this.settingsMenuItem, ResourceLoader.DecryptString(5082));
            this.settingsMenuItem.Click += new EventHandler(this.settingsMenuItem_Click);

            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = SystemColors.Control;
            componentResourceManager.ApplyResources(this, ResourceLoader.DecryptString(5144));
            this.Controls.Add(this.fileListView);
            this.Controls.Add(this.moveDownButton);
            this.Controls.Add(this.uploadButton);
            this.Controls.Add(this.moveUpButton);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.settingsButton);
            this.Controls.Add(this.removeButton);
            this.Controls.Add(this.lineLabel1);
            this.Controls.Add(this.lineLabel2);
            this.Controls.Add(this.logoutButton);
            this.Controls.Add(this.titleTextBox);
            this.Controls.Add(this.descriptionLabel);
            this.Controls.Add(this.descriptionTextBox);
            this.Controls.Add(this.titleLabel);
            this.DoubleBuffered = true;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = ResourceLoader.DecryptString(5158);
            this.Activated += new EventHandler(this.Main_Activated);
            this.FormClosed += new FormClosedEventHandler(this.Main_FormClosed);
            this.Load += new EventHandler(this.Main_Load);
            this.Shown += new EventHandler(this.Main_Shown);
            this.HelpRequested += new HelpEventHandler(this.Main_HelpRequested);
            this.listContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
