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
            this.editMenuItem = new ToolStripMenuItem();
            this.moveUpMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.exportMenuItem = new ToolStripMenuItem();
            this.importMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItem1 = new ToolStripMenuItem();
            this.toolStripMenuItem2 = new ToolStripMenuItem();
            this.exportDialog = new SaveFileDialog();
            this.importDialog = new OpenFileDialog();
            this.removeButton = new Button();
            this.moveButton = new Button();
            this.cancelButton = new Button();
            this.addButton = new Button();
            this.actionButton = new Button();
            this.saveButton = new Button();
            this.lineLabel1 = new Label();
            this.lineLabel2 = new Label();
            this.startButton = new Button();
            this.titleTextBox = new TextBox();
            this.titleLabel = new Label();
            this.descriptionLabel = new Label();
            this.descriptionTextBox = new TextBox();
            this.refreshTimer = new Timer(this.components);
            this.fileListView = new SkinListView();
            this.columnHeader1 = new ColumnHeader();
            this.columnHeader2 = new ColumnHeader();
            this.refreshTimer2 = new Timer(this.components);
            this.toolStripMenuItem3 = new ToolStripMenuItem();
            this.listContextMenuStrip.SuspendLayout();
            this.SuspendLayout();

            this.listContextMenuStrip.Items.AddRange(new ToolStripItem[] {
                this.addMenuItem,
                this.toolStripSeparator1,
                this.moveDownMenuItem,
                this.editMenuItem,
                this.moveUpMenuItem,
                this.toolStripSeparator2,
                this.exportMenuItem,
                this.importMenuItem,
                this.toolStripMenuItem1,
                this.toolStripMenuItem2,
                this.toolStripMenuItem3 });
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

            this.editMenuItem.Name = ResourceLoader.DecryptString(3422);
            componentResourceManager.ApplyResources(this.editMenuItem, ResourceLoader.DecryptString(3454));
            this.editMenuItem.Click += new EventHandler(this.HandleListAction);

            this.moveUpMenuItem.Name = ResourceLoader.DecryptString(3486);
            componentResourceManager.ApplyResources(this.moveUpMenuItem, ResourceLoader.DecryptString(3524));
            this.moveUpMenuItem.Click += new EventHandler(this.OnQueueChanged);

            this.toolStripSeparator2.Name = ResourceLoader.DecryptString(3562);
            componentResourceManager.ApplyResources(this.toolStripSeparator2, ResourceLoader.DecryptString(3604));

            this.exportMenuItem.Name = ResourceLoader.DecryptString(3646);
            componentResourceManager.ApplyResources(this.exportMenuItem, ResourceLoader.DecryptString(3682));
            this.exportMenuItem.Click += new EventHandler(this.ExportListToFile);

            this.importMenuItem.Name = ResourceLoader.DecryptString(3718);
            componentResourceManager.ApplyResources(this.importMenuItem, ResourceLoader.DecryptString(3772));
            this.importMenuItem.Click += new EventHandler(this.ImportListFromFile);

            this.toolStripMenuItem1.Name = ResourceLoader.DecryptString(3826);
            componentResourceManager.ApplyResources(this.toolStripMenuItem1, ResourceLoader.DecryptString(3890));
            this.toolStripMenuItem1.Click += new EventHandler(this.toolStripMenuItem1_Click);

            this.toolStripMenuItem2.Name = ResourceLoader.DecryptString(3954);
            componentResourceManager.ApplyResources(this.toolStripMenuItem2, ResourceLoader.DecryptString(4018));
            this.toolStripMenuItem2.Click += new EventHandler(this.toolStripMenuItem2_Click);

            this.exportDialog.DefaultExt = ResourceLoader.DecryptString(4082);
            componentResourceManager.ApplyResources(this.exportDialog, ResourceLoader.DecryptString(4094));

            componentResourceManager.ApplyResources(this.importDialog, ResourceLoader.DecryptString(4134));

            componentResourceManager.ApplyResources(this.removeButton, ResourceLoader.DecryptString(4174));
            this.removeButton.Name = ResourceLoader.DecryptString(4202);
            this.removeButton.Click += new EventHandler(this.RemoveSelectedItems);

            componentResourceManager.ApplyResources(this.moveButton, ResourceLoader.DecryptString(4230));
            this.moveButton.Name = ResourceLoader.DecryptString(4262);
            this.moveButton.Click += new EventHandler(this.MoveSelectedItems);

            componentResourceManager.ApplyResources(this.cancelButton, ResourceLoader.DecryptString(4294));
            this.cancelButton.Name = ResourceLoader.DecryptString(4316);
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);

            componentResourceManager.ApplyResources(this.addButton, ResourceLoader.DecryptString(4338));
            this.addButton.Name = ResourceLoader.DecryptString(4370);
            this.addButton.Click += new EventHandler(this.AddFiles);

            componentResourceManager.ApplyResources(this.actionButton, ResourceLoader.DecryptString(4402));
            this.actionButton.Name = ResourceLoader.DecryptString(4430);
            this.actionButton.Click += new EventHandler(this.HandleListAction);

            componentResourceManager.ApplyResources(this.saveButton, ResourceLoader.DecryptString(4458));
            this.saveButton.Name = ResourceLoader.DecryptString(4482);
            this.saveButton.Click += new EventHandler(this.SaveSettings);

            this.lineLabel1.BorderStyle = BorderStyle.Fixed3D;
            componentResourceManager.ApplyResources(this.lineLabel1, ResourceLoader.DecryptString(4506));
            this.lineLabel1.Name = ResourceLoader.DecryptString(4536);

            this.lineLabel2.BorderStyle = BorderStyle.Fixed3D;
            componentResourceManager.ApplyResources(this.lineLabel2, ResourceLoader.DecryptString(4566));
            this.lineLabel2.Name = ResourceLoader.DecryptString(4596);

            componentResourceManager.ApplyResources(this.startButton, ResourceLoader.DecryptString(4626));
            this.startButton.Name = ResourceLoader.DecryptString(4668);
            this.startButton.Click += new EventHandler(this.LogoutOnExit);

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
            this.fileListView.SelectedIndexChanged += new EventHandler(this.ToggleAutoRefresh);
            this.fileListView.Enter += new EventHandler(this.fileListView_Enter);
            this.fileListView.Leave += new EventHandler(this.ResetActionButton);

            componentResourceManager.ApplyResources(this.columnHeader1, ResourceLoader.DecryptString(4990));

            this.refreshTimer2.Tick += new EventHandler(this.OnFormClosed);

            this.toolStripMenuItem3.Name = ResourceLoader.DecryptString(5020);
            componentResourceManager.ApplyResources(this.toolStripMenuItem3, ResourceLoader.DecryptString(5082));
            this.toolStripMenuItem3.Click += new EventHandler(this.toolStripMenuItem3_Click);

            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = SystemColors.Control;
            componentResourceManager.ApplyResources(this, ResourceLoader.DecryptString(5144));
            this.Controls.Add(this.fileListView);
            this.Controls.Add(this.moveButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.removeButton);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.actionButton);
            this.Controls.Add(this.lineLabel1);
            this.Controls.Add(this.lineLabel2);
            this.Controls.Add(this.startButton);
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
            this.Shown += new EventHandler(this.OnFormLoad);
            this.HelpRequested += new HelpEventHandler(this.Main_HelpRequested);
            this.listContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
