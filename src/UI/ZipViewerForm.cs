/*
 * Lets the user browse the folder tree of a zip archive and extract the entries shown for the
 * chosen folder. The constructor creates a ZipIndexer and restores the two checkboxes and the
 * target folder from Settings.Instance. Load runs the indexer on a worker thread while the form is
 * disabled, then adds the root node. Selecting that node sets SelectedFolder, which fills the
 * thumbnail view from GetZipEntries. Extract passes those same entries and extractPath to a
 * ZipExtractJob. Both checkboxes write back to Settings, and the indexer is disposed when the form
 * closes.
 */
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using System.Windows.Forms;
using BravoRa.BatchJobs;
using BravoRa.Properties;
using BravoRa.Tagging;
using BravoRa.Thumbnails;

namespace BravoRa.UI
{
    /// <summary>
    /// A form which allows the contents of Zip archives to be interrogated and extracted.
    /// </summary>
    internal class ZipViewerForm : Form
    {
        #region Fields

        /// <summary>
        /// Path of the archive. It gives the archive name used when building the extract target.
        /// </summary>
        private readonly string path;

        /// <summary>
        /// Created in the constructor, run in Load and disposed in FormClosed.
        /// </summary>
        private readonly ZipIndexer indexer;

        /// <summary>
        /// Folder whose entries are shown and would be extracted.
        /// </summary>
        private ZipFolder selectedFolder;
        /// <summary>
        /// Resolved extract target, which may include a folder named after the archive. It stays
        /// null until the end of the constructor, and the checkbox handlers use that null to ignore
        /// their early events.
        /// </summary>
        private string extractPath;

        private IContainer components;
        private TreeView tvDirectories;
        private ThumbnailList thumbnailList;
        private Button btnExtract;
        private ImageList imageList;
        private Label lblTargetMessage;
        private Label lblTargetValue;
        private Button btnBrowse;
        private Button btnClose;
        private CheckBox cbIncludeZipName;
        private Button btnHelp;
        private CheckBox cbMergeFiles;

        #endregion

        #region Constructors

        public ZipViewerForm(string path)
        {
            this.path = path;

            InitializeComponent();

            // The order matters: tvDirectories uses index 0, the folder icon, as its default
            // image.
            imageList.Images.Add(Resources.FolderClosed);
            imageList.Images.Add(Resources.FileZip);

            this.indexer = new ZipIndexer(path, 0, 1);
            this.Text = "Archive: " + Path.GetFileName(path);
            // Setting Checked here raises CheckedChanged. extractPath is still null at this point,
            // so both handlers return without writing to Settings.
            this.cbIncludeZipName.Checked = Settings.Instance.IncludeZipName;
            this.cbMergeFiles.Checked = Settings.Instance.ZipMergeFiles;
            // Assigned last because the setter reads Settings.Instance.IncludeZipName and updates
            // the target label.
            this.ExtractPath = Settings.Instance.Basics.ExtractPath;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The setter rebuilds the thumbnails every time it runs. Assigning the same folder again
        /// is how the view is refreshed.
        /// </summary>
        public ZipFolder SelectedFolder
        {
            get { return selectedFolder; }
            set
            {
                selectedFolder = value;
                var thumbnails = new System.Collections.Generic.List<ZipThumbnail>();
                foreach (var f in GetZipEntries()) thumbnails.Add(new ZipThumbnail(f));
                thumbnailList.SetThumbnails(thumbnails, selectedFolder.EmptyDescription);
            }
        }

        /// <summary>
        /// The setter takes a base folder. When IncludeZipName is on, it picks the first subfolder
        /// named after the archive that does not yet exist. For example, with base C:\Out and
        /// Photos.zip, it tries C:\Out\Photos, then C:\Out\Photos (2), then C:\Out\Photos (3), and
        /// so on.
        /// </summary>
        public string ExtractPath
        {
            get { return extractPath; }
            set
            {
                if (Settings.Instance.IncludeZipName)
                {
                    string zipName = Path.GetFileNameWithoutExtension(path);
                    int index = 1;
                    while (true)
                    {
                        string attempt;
                        if (index == 1) attempt = Path.Combine(value, zipName);
                        else attempt = Path.Combine(value, string.Format("{0} ({1})", zipName, index));

                        if (!Directory.Exists(attempt))
                        {
                            this.extractPath = attempt;
                            break;
                        }
                        index += 1;
                    }
                }
                else
                {
                    this.extractPath = value;
                }

                lblTargetValue.Text = this.extractPath;
            }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Loads the Zip file content and populates the folder tree.
        /// </summary>
        private async void ZipViewerForm_Load(object sender, System.EventArgs e)
        {
            // The form is disabled until the tree exists, so nothing can act on an unset
            // selectedFolder.
            this.Enabled = false;

            // Indexing runs off the UI thread. The await resumes on the UI thread, so the tree
            // nodes below are added there.
            await Task.Run(new System.Action(indexer.RunIndex));

            tvDirectories.Nodes.Add(indexer.Root.Node);
            // Setting SelectedNode raises AfterSelect, which fills the thumbnails for the root
            // folder.
            tvDirectories.SelectedNode = indexer.Root.Node;

            this.Enabled = true;
        }

        /// <summary>
        /// Cleans up the indexer.
        /// </summary>
        private void ZipViewerForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            this.indexer.Dispose();
        }

        /// <summary>
        /// Shows the folder contents when the user clicks/selects the folder.
        /// </summary>
        private void tvDirectories_AfterSelect(object sender, TreeViewEventArgs e)
        {
            SelectedFolder = e.Node.Tag as ZipFolder;
            e.Node.Expand();
        }

        /// <summary>
        /// Gets the correct sequence of entries for the thumbnail view/extract operation, based on the settings.
        /// </summary>
        private System.Collections.Generic.IEnumerable<ZipArchiveEntry> GetZipEntries()
        {
            // Thumbnails and extraction both use this method, so the extracted entries match the
            // ones shown under the current merge setting.
            return (Settings.Instance.ZipMergeFiles ? selectedFolder.FilesMerged : selectedFolder.Files);
        }

        /// <summary>
        /// Runs the process to extraction the window's content to the curretly selected location.
        /// </summary>
        private void btnExtract_Click(object sender, System.EventArgs e)
        {
            ZipExtractJob job = new ZipExtractJob(GetZipEntries(), extractPath);
            ProgressDialogJobHandler.RunJob(this, job);
        }

        /// <summary>
        /// Runs the file/folder dialog to set where the contents will be extracted when Extract is clicked.
        /// </summary>
        private void btnBrowse_Click(object sender, System.EventArgs e)
        {
            // The dialog starts at the parent of the current target. The path is left unchanged
            // when the call returns null.
            string selectedPath = ShellApiHelpers.ShowFolderDialog(this, "Select folder to extract ZIP", "extract", Path.GetDirectoryName(extractPath));
            if (selectedPath != null) ExtractPath = selectedPath;
        }

        /// <summary>
        /// Updates the extraction location text to show/hide the zip name depending on the user setting.
        /// </summary>
        private void cbIncludeZipName_CheckedChanged(object sender, System.EventArgs e)
        {
            if (extractPath == null) return;
            // The setting is saved before ExtractPath is assigned because the setter reads it.
            Settings.Instance.IncludeZipName = cbIncludeZipName.Checked;
            // When checked, the archive name is appended to the current folder. When unchecked,
            // the last path part is removed, for example C:\Out\Photos (2) becomes C:\Out.
            if (cbIncludeZipName.Checked) ExtractPath = extractPath;
            else ExtractPath = Path.GetDirectoryName(extractPath);
        }

        /// <summary>
        /// Opens the Help page.
        /// </summary>
        private void btnHelp_Click(object sender, System.EventArgs e)
        {
            ShellApiHelpers.OpenHelp(this, "zip-viewer");
        }

        /// <summary>
        /// Opens the help window in response to the help button being clicked on the form title-bar.
        /// </summary>
        private void ZipViewerForm_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling stops the title-bar help button from entering help mode, and the help
            // page opens instead.
            e.Cancel = true;
            ShellApiHelpers.OpenHelp(this, "zip-viewer");
        }

        /// <summary>
        /// Updates the merged files setting store and redraws the thumbnails.
        /// </summary>
        private void cbMergeFiles_CheckedChanged(object sender, System.EventArgs e)
        {
            if (extractPath == null) return;
            Settings.Instance.ZipMergeFiles = cbMergeFiles.Checked;
            // Reassigning the same folder rebuilds the thumbnails with the new merge setting.
            SelectedFolder = this.selectedFolder;
        }

        #endregion

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Load, FormClosed and HelpButtonClicked are wired here. Close works as the cancel button,
        /// so pressing Escape closes the dialog.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.tvDirectories = new TreeView();
            this.imageList = new ImageList(this.components);
            this.btnExtract = new Button();
            this.lblTargetMessage = new Label();
            this.lblTargetValue = new Label();
            this.btnBrowse = new Button();
            this.btnClose = new Button();
            this.cbIncludeZipName = new CheckBox();
            this.btnHelp = new Button();
            this.cbMergeFiles = new CheckBox();
            this.thumbnailList = new ThumbnailList();
            this.SuspendLayout();
            // 
            // tvDirectories
            // 
            this.tvDirectories.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.tvDirectories.FullRowSelect = true;
            this.tvDirectories.HideSelection = false;
            this.tvDirectories.ImageIndex = 0;
            this.tvDirectories.ImageList = this.imageList;
            this.tvDirectories.Location = new Point(13, 13);
            this.tvDirectories.Margin = new Padding(4);
            this.tvDirectories.Name = "tvDirectories";
            this.tvDirectories.SelectedImageIndex = 0;
            this.tvDirectories.Size = new Size(320, 544);
            this.tvDirectories.TabIndex = 0;
            this.tvDirectories.AfterSelect += new TreeViewEventHandler(this.tvDirectories_AfterSelect);
            // 
            // imageList
            // 
            this.imageList.ColorDepth = ColorDepth.Depth32Bit;
            this.imageList.ImageSize = new Size(24, 24);
            this.imageList.TransparentColor = Color.Transparent;
            // 
            // btnExtract
            // 
            this.btnExtract.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnExtract.Location = new Point(693, 604);
            this.btnExtract.Margin = new Padding(4);
            this.btnExtract.Name = "btnExtract";
            this.btnExtract.Size = new Size(85, 32);
            this.btnExtract.TabIndex = 8;
            this.btnExtract.Text = "Extract";
            this.btnExtract.UseVisualStyleBackColor = true;
            this.btnExtract.Click += new System.EventHandler(this.btnExtract_Click);
            // 
            // lblTargetMessage
            // 
            this.lblTargetMessage.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.lblTargetMessage.AutoSize = true;
            this.lblTargetMessage.ForeColor = Color.DimGray;
            this.lblTargetMessage.Location = new Point(13, 584);
            this.lblTargetMessage.Margin = new Padding(4, 0, 4, 0);
            this.lblTargetMessage.Name = "lblTargetMessage";
            this.lblTargetMessage.Size = new Size(81, 15);
            this.lblTargetMessage.TabIndex = 2;
            this.lblTargetMessage.Text = "Extract Target:";
            // 
            // lblTargetValue
            // 
            this.lblTargetValue.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.lblTargetValue.AutoEllipsis = true;
            this.lblTargetValue.Location = new Point(116, 584);
            this.lblTargetValue.Margin = new Padding(4, 0, 4, 0);
            this.lblTargetValue.Name = "lblTargetValue";
            this.lblTargetValue.Size = new Size(677, 19);
            this.lblTargetValue.TabIndex = 3;
            this.lblTargetValue.Text = "label1";
            // 
            // btnBrowse
            // 
            this.btnBrowse.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnBrowse.Location = new Point(786, 570);
            this.btnBrowse.Margin = new Padding(4);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new Size(85, 32);
            this.btnBrowse.TabIndex = 6;
            this.btnBrowse.Text = "Browse";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnClose.DialogResult = DialogResult.Cancel;
            this.btnClose.Location = new Point(786, 604);
            this.btnClose.Margin = new Padding(4);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(85, 32);
            this.btnClose.TabIndex = 9;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // cbIncludeZipName
            // 
            this.cbIncludeZipName.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.cbIncludeZipName.AutoSize = true;
            this.cbIncludeZipName.Location = new Point(13, 617);
            this.cbIncludeZipName.Margin = new Padding(4);
            this.cbIncludeZipName.Name = "cbIncludeZipName";
            this.cbIncludeZipName.Size = new Size(155, 19);
            this.cbIncludeZipName.TabIndex = 4;
            this.cbIncludeZipName.Text = "Include archive filename";
            this.cbIncludeZipName.UseVisualStyleBackColor = true;
            this.cbIncludeZipName.CheckedChanged += new System.EventHandler(this.cbIncludeZipName_CheckedChanged);
            // 
            // btnHelp
            // 
            this.btnHelp.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnHelp.Location = new Point(601, 604);
            this.btnHelp.Margin = new Padding(4);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new Size(85, 32);
            this.btnHelp.TabIndex = 7;
            this.btnHelp.Text = "Help";
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // cbMergeFiles
            // 
            this.cbMergeFiles.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.cbMergeFiles.AutoSize = true;
            this.cbMergeFiles.Location = new Point(224, 617);
            this.cbMergeFiles.Margin = new Padding(4);
            this.cbMergeFiles.Name = "cbMergeFiles";
            this.cbMergeFiles.Size = new Size(280, 19);
            this.cbMergeFiles.TabIndex = 5;
            this.cbMergeFiles.Text = "Show only first copy of pattern based on priority";
            this.cbMergeFiles.UseVisualStyleBackColor = true;
            this.cbMergeFiles.CheckedChanged += new System.EventHandler(this.cbMergeFiles_CheckedChanged);
            // 
            // thumbnailList
            // 
            this.thumbnailList.AdsImage = null;
            this.thumbnailList.AdsText = null;
            this.thumbnailList.AdsUrl = null;
            this.thumbnailList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.thumbnailList.BackColor = SystemColors.Window;
            this.thumbnailList.FocusColor = Color.LightBlue;
            this.thumbnailList.Location = new Point(341, 13);
            this.thumbnailList.Margin = new Padding(4);
            this.thumbnailList.Name = "thumbnailList";
            this.thumbnailList.NoneTextColor = Color.Gray;
            this.thumbnailList.OutlineColor = Color.DodgerBlue;
            this.thumbnailList.Size = new Size(530, 544);
            this.thumbnailList.TabIndex = 1;
            this.thumbnailList.Text = "thumbnailList1";
            // 
            // ZipViewerForm
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.btnClose;
            this.ClientSize = new Size(884, 665);
            this.Controls.Add(this.cbMergeFiles);
            this.Controls.Add(this.cbIncludeZipName);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.lblTargetValue);
            this.Controls.Add(this.lblTargetMessage);
            this.Controls.Add(this.btnExtract);
            this.Controls.Add(this.thumbnailList);
            this.Controls.Add(this.tvDirectories);
            this.Font = new Font("Segoe UI", 9F);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(900, 400);
            this.Name = "ZipViewerForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Show;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "ZipViewerForm";
            this.HelpButtonClicked += new CancelEventHandler(this.ZipViewerForm_HelpButtonClicked);
            this.FormClosed += new FormClosedEventHandler(this.ZipViewerForm_FormClosed);
            this.Load += new System.EventHandler(this.ZipViewerForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
