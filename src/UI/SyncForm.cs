/*
 * A dialog that lists the removable drives that are ready and lets the user back up the chosen
 * drive, sync to it or sync from it. The list is built on Load, which reuses the Refresh click
 * handler, and again whenever Refresh is clicked. A change of row selection goes through the
 * Selected setter, which enables or disables the action buttons. The button handlers act on the
 * shared selected field, so they rely on the setter having disabled them when nothing is chosen.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using BravoRa.Properties;

namespace BravoRa.UI
{
    /// <summary>
    /// Synchronization form to allow copying of indexes and settings across computers with USB devices.
    /// </summary>
    internal class SyncForm : Form
    {
        #region Fields

        /// <summary>
        /// Kept only so it can be handed to SyncFrom.
        /// </summary>
        private readonly MainForm mainForm;
        /// <summary>
        /// Backing field for Selected. RefreshList reads it to find the same drive again after the
        /// list is rebuilt.
        /// </summary>
        private SyncDriveInfo selected;

        private IContainer components;
        private ListView lvDrives;
        private ImageList imageList;
        private Label lblDevices;
        private Button btnRefresh;
        private Button btnSyncTo;
        private Button btnSyncFrom;
        private Button btnBackup;
        private Button btnClose;
        private ColumnHeader chDrive;
        private ColumnHeader chSyncDate;
        private ColumnHeader chBackupDate;
        private Button btnHelp;

        #endregion

        #region Constructor

        public SyncForm(MainForm mainForm)
        {
            this.mainForm = mainForm;
            
            InitializeComponent();

            // The image list only exists once InitializeComponent has run, so the drive icon is
            // added after that call.
            imageList.Images.Add(Resources.DriveUsb);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the storage device selected by the user in the list, or null if no item is selected.
        /// </summary>
        public SyncDriveInfo Selected
        {
            get { return selected; }
            set 
            {
                selected = value;
                // Backup and Sync To need only a chosen drive. Sync From also needs a SyncDate on
                // that drive.
                btnBackup.Enabled = btnSyncTo.Enabled = (value != null);
                btnSyncFrom.Enabled = (value != null && value.SyncDate.HasValue);
            }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Runs the process to create a backup of the currently selected device.
        /// </summary>
        private void btnBackup_Click(object sender, EventArgs e)
        {
            // selected is non-null here because the button stays disabled while Selected is null.
            selected.CreateBackup(this);
        }

        /// <summary>
        /// Shows the sync help page.
        /// </summary>
        private void btnHelp_Click(object sender, EventArgs e)
        {
            ShellApiHelpers.OpenHelp(this, "sync");
        }

        /// <summary>
        /// Refreshes the list of selectable storage drives.
        /// </summary>
        private void btnRefresh_Click(object sender, EventArgs e)
        {
            RefreshList();
        }

        /// <summary>
        /// Runs the process to synchronize the index from the currently selected device to the local working copy.
        /// </summary>
        private void btnSyncFrom_Click(object sender, EventArgs e)
        {
            selected.SyncFrom(this, mainForm);
        }

        /// <summary>
        /// Runs the process to synchronize the index to the currently selected device from the local working copy.
        /// </summary>
        private void btnSyncTo_Click(object sender, EventArgs e)
        {
            // SyncTo may record a sync date on the drive, and that date decides whether Sync From
            // is enabled.
            selected.SyncTo(this);

            // Re-run the Selected set logic to ensure the "Sync From" button is enabled due to the sync date being set.
            this.Selected = selected;
        }

        /// <summary>
        /// User selected another item from the list, so update the selected status.
        /// </summary>
        private void lvDrives_SelectedIndexChanged(object sender, EventArgs e)
        {
            // MultiSelect is off, so there is at most one selected row. Its Tag is cast to the
            // SyncDriveInfo for that drive.
            Selected = (lvDrives.SelectedItems.Count > 0 ? (SyncDriveInfo)lvDrives.SelectedItems[0].Tag : null);
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Handles help button click interception.
        /// </summary>
        private void SyncForm_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling stops the title-bar help button from entering the default help mode, and
            // the help page opens instead.
            e.Cancel = true;
            ShellApiHelpers.OpenHelp(this, "sync");
        }

        /// <summary>
        /// Re-builds the list based on the USB storage devices that are connected.
        /// </summary>
        private void RefreshList()
        {
            // BeginUpdate and EndUpdate stop the list from repainting while it is cleared and
            // refilled.
            lvDrives.BeginUpdate();
            lvDrives.Items.Clear();

            ListViewItem selectedItem = null;
            foreach (DriveInfo driveInfo in DriveInfo.GetDrives())
            {
                if (driveInfo.DriveType == DriveType.Removable && driveInfo.IsReady)
                {
                    // A new SyncDriveInfo is made for each drive on every refresh, so the old
                    // selected object is never in the new list.
                    SyncDriveInfo sdi = new SyncDriveInfo(driveInfo, 0);
                    ListViewItem item = sdi.Item;

                    lvDrives.Items.Add(item);
                    // Because the objects are new, the earlier choice is matched by drive letter
                    // rather than by reference.
                    if (selected != null && selected.Letter == sdi.Letter) selectedItem = item;
                }
            }

            // If the earlier drive is still present its row is selected again. Otherwise Selected
            // is cleared so the action buttons turn off.
            if (selectedItem != null) lvDrives.SelectedIndices.Add(selectedItem.Index);
            else this.Selected = null;

            lvDrives.EndUpdate();
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// components owns the image list, so disposing it releases the icons.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Load is wired to btnRefresh_Click here, which is how the list is filled when the dialog
        /// first opens.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.lvDrives = new ListView();
            this.chDrive = new ColumnHeader();
            this.chSyncDate = new ColumnHeader();
            this.chBackupDate = new ColumnHeader();
            this.imageList = new ImageList(this.components);
            this.lblDevices = new Label();
            this.btnRefresh = new Button();
            this.btnSyncTo = new Button();
            this.btnSyncFrom = new Button();
            this.btnBackup = new Button();
            this.btnClose = new Button();
            this.btnHelp = new Button();
            this.SuspendLayout();
            // 
            // lvDrives
            // 
            this.lvDrives.Columns.AddRange(new ColumnHeader[] { this.chDrive, this.chSyncDate, this.chBackupDate });
            this.lvDrives.FullRowSelect = true;
            this.lvDrives.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.lvDrives.HideSelection = false;
            this.lvDrives.Location = new Point(16, 33);
            this.lvDrives.Margin = new Padding(4);
            this.lvDrives.MultiSelect = false;
            this.lvDrives.Name = "lvDrives";
            this.lvDrives.Size = new Size(562, 335);
            this.lvDrives.SmallImageList = this.imageList;
            this.lvDrives.TabIndex = 1;
            this.lvDrives.UseCompatibleStateImageBehavior = false;
            this.lvDrives.View = View.Details;
            this.lvDrives.SelectedIndexChanged += new EventHandler(this.lvDrives_SelectedIndexChanged);
            // 
            // chDrive
            // 
            this.chDrive.Text = "Drive";
            this.chDrive.Width = 200;
            // 
            // chSyncDate
            // 
            this.chSyncDate.Text = "Sync Date";
            this.chSyncDate.Width = 160;
            // 
            // chBackupDate
            // 
            this.chBackupDate.Text = "Latest Backup";
            this.chBackupDate.Width = 160;
            // 
            // imageList
            // 
            this.imageList.ColorDepth = ColorDepth.Depth32Bit;
            this.imageList.ImageSize = new Size(32, 32);
            this.imageList.TransparentColor = Color.Transparent;
            // 
            // lblDevices
            // 
            this.lblDevices.AutoSize = true;
            this.lblDevices.Location = new Point(13, 9);
            this.lblDevices.Margin = new Padding(4, 0, 4, 0);
            this.lblDevices.Name = "lblDevices";
            this.lblDevices.Size = new Size(100, 15);
            this.lblDevices.TabIndex = 0;
            this.lblDevices.Text = "Select USB Device";
            // 
            // btnRefresh
            // 
            this.btnRefresh.Location = new Point(587, 33);
            this.btnRefresh.Margin = new Padding(4);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new Size(100, 32);
            this.btnRefresh.TabIndex = 2;
            this.btnRefresh.Text = "Refresh List";
            this.btnRefresh.UseVisualStyleBackColor = true;
            this.btnRefresh.Click += new EventHandler(this.btnRefresh_Click);
            // 
            // btnSyncTo
            // 
            this.btnSyncTo.Location = new Point(587, 123);
            this.btnSyncTo.Margin = new Padding(4, 32, 4, 4);
            this.btnSyncTo.Name = "btnSyncTo";
            this.btnSyncTo.Size = new Size(100, 32);
            this.btnSyncTo.TabIndex = 4;
            this.btnSyncTo.Text = "Sync To";
            this.btnSyncTo.UseVisualStyleBackColor = true;
            this.btnSyncTo.Click += new EventHandler(this.btnSyncTo_Click);
            // 
            // btnSyncFrom
            // 
            this.btnSyncFrom.Location = new Point(587, 157);
            this.btnSyncFrom.Margin = new Padding(4);
            this.btnSyncFrom.Name = "btnSyncFrom";
            this.btnSyncFrom.Size = new Size(100, 32);
            this.btnSyncFrom.TabIndex = 5;
            this.btnSyncFrom.Text = "Sync From";
            this.btnSyncFrom.UseVisualStyleBackColor = true;
            this.btnSyncFrom.Click += new EventHandler(this.btnSyncFrom_Click);
            // 
            // btnBackup
            // 
            this.btnBackup.Location = new Point(587, 67);
            this.btnBackup.Margin = new Padding(4);
            this.btnBackup.Name = "btnBackup";
            this.btnBackup.Size = new Size(100, 32);
            this.btnBackup.TabIndex = 3;
            this.btnBackup.Text = "Create Backup";
            this.btnBackup.UseVisualStyleBackColor = true;
            this.btnBackup.Click += new EventHandler(this.btnBackup_Click);
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = DialogResult.Cancel;
            this.btnClose.Location = new Point(587, 336);
            this.btnClose.Margin = new Padding(4);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(100, 32);
            this.btnClose.TabIndex = 7;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // btnHelp
            // 
            this.btnHelp.DialogResult = DialogResult.None;
            this.btnHelp.Location = new Point(587, 302);
            this.btnHelp.Margin = new Padding(4);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new Size(100, 32);
            this.btnHelp.TabIndex = 6;
            this.btnHelp.Text = "Help";
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new EventHandler(this.btnHelp_Click);
            // 
            // SyncForm
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.BackColor = SystemColors.Window;
            this.CancelButton = this.btnClose;
            this.ClientSize = new Size(690, 361);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnBackup);
            this.Controls.Add(this.btnSyncFrom);
            this.Controls.Add(this.btnSyncTo);
            this.Controls.Add(this.btnRefresh);
            this.Controls.Add(this.lblDevices);
            this.Controls.Add(this.lvDrives);
            this.Font = new Font("Segoe UI", 9F);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(710, 410);
            this.Name = "SyncForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Synchronize Keywords";
            this.HelpButtonClicked += new CancelEventHandler(this.SyncForm_HelpButtonClicked);
            this.Load += new EventHandler(this.btnRefresh_Click);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
