namespace BravoRa.UI
{
    partial class MainForm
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
            this.components = new System.ComponentModel.Container();
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.miFile = new System.Windows.Forms.ToolStripMenuItem();
            this.miOpenZip = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.miImportKeywords = new System.Windows.Forms.ToolStripMenuItem();
            this.miExportKeywords = new System.Windows.Forms.ToolStripMenuItem();
            this.miRemoveAllKeywords = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.miExit = new System.Windows.Forms.ToolStripMenuItem();
            this.miTools = new System.Windows.Forms.ToolStripMenuItem();
            this.miSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.miSynchronize = new System.Windows.Forms.ToolStripMenuItem();
            this.miSelectionMode = new System.Windows.Forms.ToolStripMenuItem();
            this.miHelpMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.miHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.miAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.tvFolders = new System.Windows.Forms.TreeView();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.pnSearch = new System.Windows.Forms.Panel();
            this.tbSearch = new System.Windows.Forms.TextBox();
            this.btnSearch = new System.Windows.Forms.Button();
            this.cbSearchLock = new System.Windows.Forms.CheckBox();
            this.thumbnailList = new BravoRa.ThumbnailList();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.lblFilesCount = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblErrors = new System.Windows.Forms.ToolStripStatusLabel();
            this.cmsThumbnail = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miPreview = new System.Windows.Forms.ToolStripMenuItem();
            this.miOpenFile = new System.Windows.Forms.ToolStripMenuItem();
            this.miShowInFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.miOpenInPsd = new System.Windows.Forms.ToolStripMenuItem();
            this.miOpenInPsp = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.miCopyTo = new System.Windows.Forms.ToolStripMenuItem();
            this.miFavorites = new System.Windows.Forms.ToolStripMenuItem();
            this.miRegenerate = new System.Windows.Forms.ToolStripMenuItem();
            this.cmsKeyword = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miDeleteKeyword = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.pnSearch.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.cmsThumbnail.SuspendLayout();
            this.cmsKeyword.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miFile,
            this.miTools,
            this.miHelpMenu});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(1008, 24);
            this.menuStrip.TabIndex = 0;
            // 
            // miFile
            // 
            this.miFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miOpenZip,
            this.toolStripSeparator1,
            this.miImportKeywords,
            this.miExportKeywords,
            this.miRemoveAllKeywords,
            this.toolStripSeparator2,
            this.miExit});
            this.miFile.Name = "miFile";
            this.miFile.Text = "&File";
            // 
            // miOpenZip
            // 
            this.miOpenZip.Name = "miOpenZip";
            this.miOpenZip.Text = "Open ZIP Archive...";
            this.miOpenZip.Click += new System.EventHandler(this.MiOpenZip_Click);
            // 
            // miImportKeywords
            // 
            this.miImportKeywords.Name = "miImportKeywords";
            this.miImportKeywords.Text = "Import Keywords...";
            this.miImportKeywords.Click += new System.EventHandler(this.MiImportKeywords_Click);
            // 
            // miExportKeywords
            // 
            this.miExportKeywords.Name = "miExportKeywords";
            this.miExportKeywords.Text = "Export Keywords...";
            this.miExportKeywords.Click += new System.EventHandler(this.MiExportKeywords_Click);
            // 
            // miRemoveAllKeywords
            // 
            this.miRemoveAllKeywords.Name = "miRemoveAllKeywords";
            this.miRemoveAllKeywords.Text = "Remove All Keywords";
            this.miRemoveAllKeywords.Click += new System.EventHandler(this.MiRemoveAllKeywords_Click);
            // 
            // miExit
            // 
            this.miExit.Name = "miExit";
            this.miExit.Text = "Exit";
            this.miExit.Click += new System.EventHandler(this.MiExit_Click);
            // 
            // miTools
            // 
            this.miTools.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miSettings,
            this.miSynchronize,
            this.miSelectionMode});
            this.miTools.Name = "miTools";
            this.miTools.Text = "&Tools";
            // 
            // miSettings
            // 
            this.miSettings.Name = "miSettings";
            this.miSettings.Text = "Settings...";
            this.miSettings.Click += new System.EventHandler(this.MiSettings_Click);
            // 
            // miSynchronize
            // 
            this.miSynchronize.Name = "miSynchronize";
            this.miSynchronize.Text = "Synchronize...";
            this.miSynchronize.Click += new System.EventHandler(this.MiSynchronize_Click);
            // 
            // miSelectionMode
            // 
            this.miSelectionMode.CheckOnClick = true;
            this.miSelectionMode.Name = "miSelectionMode";
            this.miSelectionMode.Text = "Selection Mode";
            this.miSelectionMode.CheckedChanged += new System.EventHandler(this.MiSelectionMode_CheckedChanged);
            // 
            // miHelpMenu
            // 
            this.miHelpMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miHelp,
            this.miAbout});
            this.miHelpMenu.Name = "miHelpMenu";
            this.miHelpMenu.Text = "&Help";
            // 
            // miHelp
            // 
            this.miHelp.Name = "miHelp";
            this.miHelp.ShortcutKeys = System.Windows.Forms.Keys.F1;
            this.miHelp.Text = "Help";
            this.miHelp.Click += new System.EventHandler(this.MiHelp_Click);
            // 
            // miAbout
            // 
            this.miAbout.Name = "miAbout";
            this.miAbout.Text = "About...";
            this.miAbout.Click += new System.EventHandler(this.MiAbout_Click);
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Location = new System.Drawing.Point(0, 24);
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Panel1.Controls.Add(this.tvFolders);
            this.splitContainer.Panel1.Controls.Add(this.pnSearch);
            this.splitContainer.Panel2.Controls.Add(this.thumbnailList);
            this.splitContainer.Size = new System.Drawing.Size(1008, 683);
            this.splitContainer.SplitterDistance = 300;
            this.splitContainer.TabIndex = 1;
            // 
            // tvFolders
            // 
            this.tvFolders.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvFolders.HideSelection = false;
            this.tvFolders.ImageIndex = 0;
            this.tvFolders.ImageList = this.imageList;
            this.tvFolders.LabelEdit = true;
            this.tvFolders.Name = "tvFolders";
            this.tvFolders.SelectedImageIndex = 0;
            this.tvFolders.ShowNodeToolTips = true;
            this.tvFolders.TabIndex = 1;
            this.tvFolders.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.TvFolders_BeforeLabelEdit);
            this.tvFolders.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.TvFolders_AfterLabelEdit);
            this.tvFolders.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TvFolders_AfterSelect);
            this.tvFolders.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.TvFolders_NodeMouseClick);
            // 
            // imageList
            // 
            this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageList.ImageSize = new System.Drawing.Size(24, 24);
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // pnSearch
            // 
            this.pnSearch.Controls.Add(this.tbSearch);
            this.pnSearch.Controls.Add(this.btnSearch);
            this.pnSearch.Controls.Add(this.cbSearchLock);
            this.pnSearch.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnSearch.Name = "pnSearch";
            this.pnSearch.Size = new System.Drawing.Size(300, 52);
            this.pnSearch.TabIndex = 0;
            // 
            // tbSearch
            // 
            this.tbSearch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbSearch.Location = new System.Drawing.Point(3, 3);
            this.tbSearch.Name = "tbSearch";
            this.tbSearch.Size = new System.Drawing.Size(260, 23);
            this.tbSearch.TabIndex = 0;
            this.tbSearch.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TbSearch_KeyDown);
            // 
            // btnSearch
            // 
            this.btnSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSearch.Image = global::BravoRa.Properties.Resources.ButtonSearch;
            this.btnSearch.Location = new System.Drawing.Point(266, 2);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(32, 25);
            this.btnSearch.TabIndex = 1;
            this.btnSearch.UseVisualStyleBackColor = true;
            this.btnSearch.Click += new System.EventHandler(this.BtnSearch_Click);
            // 
            // cbSearchLock
            // 
            this.cbSearchLock.AutoSize = true;
            this.cbSearchLock.Location = new System.Drawing.Point(3, 30);
            this.cbSearchLock.Name = "cbSearchLock";
            this.cbSearchLock.TabIndex = 2;
            this.cbSearchLock.Text = "Search in the selected folder only";
            this.cbSearchLock.UseVisualStyleBackColor = true;
            // 
            // thumbnailList
            // 
            this.thumbnailList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.thumbnailList.Name = "thumbnailList";
            this.thumbnailList.TabIndex = 2;
            this.thumbnailList.ThumbnailClicked += new System.EventHandler<BravoRa.Thumbnails.ThumbnailClickedEvertArgs>(this.ThumbnailList_ThumbnailClicked);
            this.thumbnailList.AdHyperlinkClicked += new System.EventHandler(this.ThumbnailList_AdHyperlinkClicked);
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblFilesCount,
            this.lblErrors});
            this.statusStrip.Location = new System.Drawing.Point(0, 707);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.ShowItemToolTips = true;
            this.statusStrip.Size = new System.Drawing.Size(1008, 22);
            this.statusStrip.TabIndex = 2;
            // 
            // lblFilesCount
            // 
            this.lblFilesCount.Name = "lblFilesCount";
            // 
            // lblErrors
            // 
            this.lblErrors.ForeColor = System.Drawing.Color.Firebrick;
            this.lblErrors.Name = "lblErrors";
            // 
            // cmsThumbnail
            // 
            this.cmsThumbnail.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miPreview,
            this.miOpenFile,
            this.miShowInFolder,
            this.toolStripSeparator3,
            this.miOpenInPsd,
            this.miOpenInPsp,
            this.toolStripSeparator4,
            this.miCopyTo,
            this.miFavorites,
            this.miRegenerate});
            this.cmsThumbnail.Name = "cmsThumbnail";
            this.cmsThumbnail.Opening += new System.ComponentModel.CancelEventHandler(this.CmsThumbnail_Opening);
            // 
            // miPreview
            // 
            this.miPreview.Name = "miPreview";
            this.miPreview.Text = "Preview";
            this.miPreview.Click += new System.EventHandler(this.MiPreview_Click);
            // 
            // miOpenFile
            // 
            this.miOpenFile.Name = "miOpenFile";
            this.miOpenFile.Text = "Open File";
            this.miOpenFile.Click += new System.EventHandler(this.MiOpenFile_Click);
            // 
            // miShowInFolder
            // 
            this.miShowInFolder.Name = "miShowInFolder";
            this.miShowInFolder.Text = "Show in Folder";
            this.miShowInFolder.Click += new System.EventHandler(this.MiShowInFolder_Click);
            // 
            // miOpenInPsd
            // 
            this.miOpenInPsd.Name = "miOpenInPsd";
            this.miOpenInPsd.Text = "Open in Pro-Stitcher Designer";
            this.miOpenInPsd.Click += new System.EventHandler(this.MiOpenInPsd_Click);
            // 
            // miOpenInPsp
            // 
            this.miOpenInPsp.Name = "miOpenInPsp";
            this.miOpenInPsp.Text = "Open in Pro-Stitcher Premium";
            this.miOpenInPsp.Click += new System.EventHandler(this.MiOpenInPsp_Click);
            // 
            // miCopyTo
            // 
            this.miCopyTo.Name = "miCopyTo";
            this.miCopyTo.Text = "Copy File to...";
            this.miCopyTo.Click += new System.EventHandler(this.MiCopyTo_Click);
            // 
            // miFavorites
            // 
            this.miFavorites.Name = "miFavorites";
            this.miFavorites.Text = "miFavorites";
            this.miFavorites.Click += new System.EventHandler(this.MiFavorites_Click);
            // 
            // miRegenerate
            // 
            this.miRegenerate.Name = "miRegenerate";
            this.miRegenerate.Text = "Regenerate Thumbnail";
            this.miRegenerate.Click += new System.EventHandler(this.MiRegenerate_Click);
            // 
            // cmsKeyword
            // 
            this.cmsKeyword.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miDeleteKeyword});
            this.cmsKeyword.Name = "cmsKeyword";
            // 
            // miDeleteKeyword
            // 
            this.miDeleteKeyword.Name = "miDeleteKeyword";
            this.miDeleteKeyword.Text = "Delete Keyword";
            this.miDeleteKeyword.Click += new System.EventHandler(this.MiDeleteKeyword_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(1008, 729);
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.menuStrip);
            this.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.MainMenuStrip = this.menuStrip;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "CALNELIA Design Indexer";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.pnSearch.ResumeLayout(false);
            this.pnSearch.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.cmsThumbnail.ResumeLayout(false);
            this.cmsKeyword.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem miFile;
        private System.Windows.Forms.ToolStripMenuItem miOpenZip;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem miImportKeywords;
        private System.Windows.Forms.ToolStripMenuItem miExportKeywords;
        private System.Windows.Forms.ToolStripMenuItem miRemoveAllKeywords;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem miExit;
        private System.Windows.Forms.ToolStripMenuItem miTools;
        private System.Windows.Forms.ToolStripMenuItem miSettings;
        private System.Windows.Forms.ToolStripMenuItem miSynchronize;
        private System.Windows.Forms.ToolStripMenuItem miSelectionMode;
        private System.Windows.Forms.ToolStripMenuItem miHelpMenu;
        private System.Windows.Forms.ToolStripMenuItem miHelp;
        private System.Windows.Forms.ToolStripMenuItem miAbout;
        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.TreeView tvFolders;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.Panel pnSearch;
        private System.Windows.Forms.TextBox tbSearch;
        private System.Windows.Forms.Button btnSearch;
        private System.Windows.Forms.CheckBox cbSearchLock;
        private BravoRa.ThumbnailList thumbnailList;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel lblFilesCount;
        private System.Windows.Forms.ToolStripStatusLabel lblErrors;
        private System.Windows.Forms.ContextMenuStrip cmsThumbnail;
        private System.Windows.Forms.ToolStripMenuItem miPreview;
        private System.Windows.Forms.ToolStripMenuItem miOpenFile;
        private System.Windows.Forms.ToolStripMenuItem miShowInFolder;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem miOpenInPsd;
        private System.Windows.Forms.ToolStripMenuItem miOpenInPsp;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem miCopyTo;
        private System.Windows.Forms.ToolStripMenuItem miFavorites;
        private System.Windows.Forms.ToolStripMenuItem miRegenerate;
        private System.Windows.Forms.ContextMenuStrip cmsKeyword;
        private System.Windows.Forms.ToolStripMenuItem miDeleteKeyword;
    }
}
