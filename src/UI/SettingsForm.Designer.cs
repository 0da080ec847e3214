namespace BravoRa.UI
{
    partial class SettingsForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblIndexedDirs = new System.Windows.Forms.Label();
            this.lvIndexedDirs = new System.Windows.Forms.ListView();
            this.chDirectory = new System.Windows.Forms.ColumnHeader();
            this.btnAddDir = new System.Windows.Forms.Button();
            this.btnRemoveDir = new System.Windows.Forms.Button();
            this.lblFormats = new System.Windows.Forms.Label();
            this.lvFormats = new System.Windows.Forms.ListView();
            this.chExtension = new System.Windows.Forms.ColumnHeader();
            this.cbExpandOnOpen = new System.Windows.Forms.CheckBox();
            this.cbDeleteTrash = new System.Windows.Forms.CheckBox();
            this.cbFormatOverlays = new System.Windows.Forms.CheckBox();
            this.btnFormatUp = new System.Windows.Forms.Button();
            this.btnFormatDown = new System.Windows.Forms.Button();
            this.lblPriority = new System.Windows.Forms.Label();
            this.btnHelp = new System.Windows.Forms.Button();
            this.cbIgnoreTheExtension = new System.Windows.Forms.CheckBox();
            this.cbTheDesignsToBeInTheSameFolder = new System.Windows.Forms.CheckBox();
            this.lblKeywordByName = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(519, 380);
            this.btnOK.Margin = new System.Windows.Forms.Padding(4);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(100, 24);
            this.btnOK.TabIndex = 15;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(627, 380);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(100, 24);
            this.btnCancel.TabIndex = 16;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // lblIndexedDirs
            // 
            this.lblIndexedDirs.AutoSize = true;
            this.lblIndexedDirs.Location = new System.Drawing.Point(13, 9);
            this.lblIndexedDirs.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblIndexedDirs.Name = "lblIndexedDirs";
            this.lblIndexedDirs.Size = new System.Drawing.Size(93, 15);
            this.lblIndexedDirs.TabIndex = 0;
            this.lblIndexedDirs.Text = "Indexed Folders:";
            // 
            // lvIndexedDirs
            // 
            this.lvIndexedDirs.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lvIndexedDirs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chDirectory});
            this.lvIndexedDirs.FullRowSelect = true;
            this.lvIndexedDirs.HideSelection = false;
            this.lvIndexedDirs.Location = new System.Drawing.Point(17, 33);
            this.lvIndexedDirs.Margin = new System.Windows.Forms.Padding(4);
            this.lvIndexedDirs.Name = "lvIndexedDirs";
            this.lvIndexedDirs.ShowItemToolTips = true;
            this.lvIndexedDirs.Size = new System.Drawing.Size(657, 264);
            this.lvIndexedDirs.TabIndex = 1;
            this.lvIndexedDirs.UseCompatibleStateImageBehavior = false;
            this.lvIndexedDirs.View = System.Windows.Forms.View.Details;
            this.lvIndexedDirs.SelectedIndexChanged += new System.EventHandler(this.lvIndexedDirs_SelectedIndexChanged);
            // 
            // chDirectory
            // 
            this.chDirectory.Text = "Directory";
            this.chDirectory.Width = 520;
            // 
            // btnAddDir
            // 
            this.btnAddDir.Location = new System.Drawing.Point(17, 302);
            this.btnAddDir.Margin = new System.Windows.Forms.Padding(4);
            this.btnAddDir.Name = "btnAddDir";
            this.btnAddDir.Size = new System.Drawing.Size(100, 24);
            this.btnAddDir.TabIndex = 2;
            this.btnAddDir.Text = "Add...";
            this.btnAddDir.UseVisualStyleBackColor = true;
            this.btnAddDir.Click += new System.EventHandler(this.btnAddDir_Click);
            // 
            // btnRemoveDir
            // 
            this.btnRemoveDir.Enabled = false;
            this.btnRemoveDir.Location = new System.Drawing.Point(125, 302);
            this.btnRemoveDir.Margin = new System.Windows.Forms.Padding(4);
            this.btnRemoveDir.Name = "btnRemoveDir";
            this.btnRemoveDir.Size = new System.Drawing.Size(100, 24);
            this.btnRemoveDir.TabIndex = 3;
            this.btnRemoveDir.Text = "Remove";
            this.btnRemoveDir.UseVisualStyleBackColor = true;
            this.btnRemoveDir.Click += new System.EventHandler(this.btnRemoveDir_Click);
            // 
            // lblFormats
            // 
            this.lblFormats.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblFormats.AutoSize = true;
            this.lblFormats.Location = new System.Drawing.Point(678, 9);
            this.lblFormats.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblFormats.Name = "lblFormats";
            this.lblFormats.Size = new System.Drawing.Size(107, 15);
            this.lblFormats.TabIndex = 4;
            this.lblFormats.Text = "Openable Formats:";
            // 
            // lvFormats
            // 
            this.lvFormats.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lvFormats.CheckBoxes = true;
            this.lvFormats.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chExtension});
            this.lvFormats.FullRowSelect = true;
            this.lvFormats.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lvFormats.HideSelection = false;
            this.lvFormats.Location = new System.Drawing.Point(682, 33);
            this.lvFormats.Margin = new System.Windows.Forms.Padding(4);
            this.lvFormats.MultiSelect = false;
            this.lvFormats.Name = "lvFormats";
            this.lvFormats.Size = new System.Drawing.Size(153, 264);
            this.lvFormats.TabIndex = 5;
            this.lvFormats.UseCompatibleStateImageBehavior = false;
            this.lvFormats.View = System.Windows.Forms.View.Details;
            this.lvFormats.SelectedIndexChanged += new System.EventHandler(this.lvFormats_SelectedIndexChanged);
            // 
            // chExtension
            // 
            this.chExtension.Width = 120;
            // 
            // cbExpandOnOpen
            // 
            this.cbExpandOnOpen.AutoSize = true;
            this.cbExpandOnOpen.Location = new System.Drawing.Point(17, 336);
            this.cbExpandOnOpen.Margin = new System.Windows.Forms.Padding(4);
            this.cbExpandOnOpen.Name = "cbExpandOnOpen";
            this.cbExpandOnOpen.Size = new System.Drawing.Size(166, 19);
            this.cbExpandOnOpen.TabIndex = 8;
            this.cbExpandOnOpen.Text = "Expand folder on selection";
            this.cbExpandOnOpen.UseVisualStyleBackColor = true;
            // 
            // cbDeleteTrash
            // 
            this.cbDeleteTrash.AutoSize = true;
            this.cbDeleteTrash.Location = new System.Drawing.Point(17, 361);
            this.cbDeleteTrash.Margin = new System.Windows.Forms.Padding(4);
            this.cbDeleteTrash.Name = "cbDeleteTrash";
            this.cbDeleteTrash.Size = new System.Drawing.Size(136, 19);
            this.cbDeleteTrash.TabIndex = 9;
            this.cbDeleteTrash.Text = "Delete trash files (._*)";
            this.cbDeleteTrash.UseVisualStyleBackColor = true;
            // 
            // cbFormatOverlays
            // 
            this.cbFormatOverlays.AutoSize = true;
            this.cbFormatOverlays.Location = new System.Drawing.Point(17, 385);
            this.cbFormatOverlays.Name = "cbFormatOverlays";
            this.cbFormatOverlays.Size = new System.Drawing.Size(140, 19);
            this.cbFormatOverlays.TabIndex = 10;
            this.cbFormatOverlays.Text = "Show format overlays";
            this.cbFormatOverlays.UseVisualStyleBackColor = true;
            // 
            // btnFormatUp
            // 
            this.btnFormatUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnFormatUp.Enabled = false;
            this.btnFormatUp.Location = new System.Drawing.Point(697, 302);
            this.btnFormatUp.Margin = new System.Windows.Forms.Padding(4);
            this.btnFormatUp.Name = "btnFormatUp";
            this.btnFormatUp.Size = new System.Drawing.Size(65, 24);
            this.btnFormatUp.TabIndex = 6;
            this.btnFormatUp.Text = "Up";
            this.btnFormatUp.UseVisualStyleBackColor = true;
            this.btnFormatUp.Click += new System.EventHandler(this.btnFormatUp_Click);
            // 
            // btnFormatDown
            // 
            this.btnFormatDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnFormatDown.Enabled = false;
            this.btnFormatDown.Location = new System.Drawing.Point(770, 302);
            this.btnFormatDown.Margin = new System.Windows.Forms.Padding(4);
            this.btnFormatDown.Name = "btnFormatDown";
            this.btnFormatDown.Size = new System.Drawing.Size(65, 24);
            this.btnFormatDown.TabIndex = 7;
            this.btnFormatDown.Text = "Down";
            this.btnFormatDown.UseVisualStyleBackColor = true;
            this.btnFormatDown.Click += new System.EventHandler(this.btnFormatDown_Click);
            // 
            // lblPriority
            // 
            this.lblPriority.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblPriority.Location = new System.Drawing.Point(578, 338);
            this.lblPriority.Name = "lblPriority";
            this.lblPriority.Size = new System.Drawing.Size(255, 17);
            this.lblPriority.TabIndex = 14;
            this.lblPriority.Text = "Move formats to determine open priority.";
            this.lblPriority.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnHelp
            // 
            this.btnHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnHelp.Location = new System.Drawing.Point(735, 380);
            this.btnHelp.Margin = new System.Windows.Forms.Padding(4);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(100, 24);
            this.btnHelp.TabIndex = 17;
            this.btnHelp.Text = "Help";
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // cbIgnoreTheExtension
            // 
            this.cbIgnoreTheExtension.AutoSize = true;
            this.cbIgnoreTheExtension.Location = new System.Drawing.Point(272, 361);
            this.cbIgnoreTheExtension.Margin = new System.Windows.Forms.Padding(4);
            this.cbIgnoreTheExtension.Name = "cbIgnoreTheExtension";
            this.cbIgnoreTheExtension.Size = new System.Drawing.Size(134, 19);
            this.cbIgnoreTheExtension.TabIndex = 12;
            this.cbIgnoreTheExtension.Text = "Ignore the Extension";
            this.cbIgnoreTheExtension.UseVisualStyleBackColor = true;
            // 
            // cbTheDesignsToBeInTheSameFolder
            // 
            this.cbTheDesignsToBeInTheSameFolder.AutoSize = true;
            this.cbTheDesignsToBeInTheSameFolder.Location = new System.Drawing.Point(272, 385);
            this.cbTheDesignsToBeInTheSameFolder.Margin = new System.Windows.Forms.Padding(4);
            this.cbTheDesignsToBeInTheSameFolder.Name = "cbTheDesignsToBeInTheSameFolder";
            this.cbTheDesignsToBeInTheSameFolder.Size = new System.Drawing.Size(216, 19);
            this.cbTheDesignsToBeInTheSameFolder.TabIndex = 13;
            this.cbTheDesignsToBeInTheSameFolder.Text = "The designs to be in the same folder";
            this.cbTheDesignsToBeInTheSameFolder.UseVisualStyleBackColor = true;
            // 
            // lblKeywordByName
            // 
            this.lblKeywordByName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblKeywordByName.AutoSize = true;
            this.lblKeywordByName.Location = new System.Drawing.Point(272, 336);
            this.lblKeywordByName.Name = "lblKeywordByName";
            this.lblKeywordByName.Size = new System.Drawing.Size(104, 15);
            this.lblKeywordByName.TabIndex = 11;
            this.lblKeywordByName.Text = "Keyword By Name";
            this.lblKeywordByName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // SettingsForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(843, 419);
            this.Controls.Add(this.lblKeywordByName);
            this.Controls.Add(this.cbTheDesignsToBeInTheSameFolder);
            this.Controls.Add(this.cbIgnoreTheExtension);
            this.Controls.Add(this.lblPriority);
            this.Controls.Add(this.btnFormatDown);
            this.Controls.Add(this.btnFormatUp);
            this.Controls.Add(this.cbFormatOverlays);
            this.Controls.Add(this.cbDeleteTrash);
            this.Controls.Add(this.cbExpandOnOpen);
            this.Controls.Add(this.lvFormats);
            this.Controls.Add(this.lblFormats);
            this.Controls.Add(this.btnRemoveDir);
            this.Controls.Add(this.btnAddDir);
            this.Controls.Add(this.lvIndexedDirs);
            this.Controls.Add(this.lblIndexedDirs);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnOK);
            this.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(750, 453);
            this.Name = "SettingsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "CALNELIA Design Indexer - Settings";
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.SettingsForm_HelpButtonClicked);
            this.Load += new System.EventHandler(this.SettingsForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lblIndexedDirs;
        private System.Windows.Forms.ListView lvIndexedDirs;
        private System.Windows.Forms.ColumnHeader chDirectory;
        private System.Windows.Forms.Button btnAddDir;
        private System.Windows.Forms.Button btnRemoveDir;
        private System.Windows.Forms.Label lblFormats;
        private System.Windows.Forms.ListView lvFormats;
        private System.Windows.Forms.ColumnHeader chExtension;
        private System.Windows.Forms.CheckBox cbExpandOnOpen;
        private System.Windows.Forms.CheckBox cbDeleteTrash;
        private System.Windows.Forms.CheckBox cbFormatOverlays;
        private System.Windows.Forms.Button btnFormatUp;
        private System.Windows.Forms.Button btnFormatDown;
        private System.Windows.Forms.Label lblPriority;
        private System.Windows.Forms.Button btnHelp;
        private System.Windows.Forms.CheckBox cbIgnoreTheExtension;
        private System.Windows.Forms.CheckBox cbTheDesignsToBeInTheSameFolder;
        private System.Windows.Forms.Label lblKeywordByName;
    }
}
