/*
 * Runs the main window. The tree on the left holds the folder roots from the settings above three
 * fixed nodes (Keywords, Favorites, Duplicates), and the list on the right shows thumbnails.
 * Selecting a node or running a search builds a list of file paths, drops duplicate paths and
 * hands thumbnails to ThumbnailList. File system watchers on each indexed path report changes
 * through FileIndexer, and the list is rebuilt when a change lies in the shown folder. Load adds
 * the fixed nodes, indexes the folders, refreshes the keywords and selects a start node, and
 * applying settings repeats the last three steps. There is one preview window per file, and
 * PreviewForm removes it from the dictionary through OnPreviewFormClosed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using BravoRa.FilesSources;
using BravoRa.Formats;
using BravoRa.Properties;
using BravoRa.Tagging;
using BravoRa.Thumbnails;
using BravoRa.WinApi;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace BravoRa.UI
{
    /// <summary>
    /// The folder tree with the keywords, favorites and duplicates, and the thumbnails of the
    /// selected node or of a search.
    /// </summary>
    internal partial class MainForm : Form
    {
        /// <summary>
        /// The message that Program broadcasts when a second start finds this one running.
        /// </summary>
        private const string ACTIVATE_MESSAGE = "QPI.Message.Activate";
        /// <summary>
        /// This tag is passed to OpenHelp by the Help menu item.
        /// </summary>
        private const string HELP_TAG = "main-window";
        /// <summary>
        /// These three indexes must match the order in which the constructor adds images to
        /// imageList: folder, link, keyword.
        /// </summary>
        private const int ICON_FOLDER = 0;
        private const int ICON_LINK = 1;
        private const int ICON_KEYWORD = 2;

        /// <summary>
        /// The id registered under ACTIVATE_MESSAGE. Every process gets the same id for the same
        /// name, so WndProc can recognise the broadcast.
        /// </summary>
        private readonly uint activateMessage;
        private readonly FileIndexer indexer;
        private readonly KeywordsIndexer keywordsIndexer;
        /// <summary>
        /// The three fixed nodes are compared by reference across the form, so they must never be
        /// replaced.
        /// </summary>
        private readonly TreeNode keywordsNode = new TreeNode("Keywords", ICON_KEYWORD, ICON_KEYWORD);
        private readonly TreeNode favoritesNode = new TreeNode("Favorites", ICON_KEYWORD, ICON_KEYWORD);
        private readonly TreeNode duplicatesNode = new TreeNode("Duplicates", ICON_FOLDER, ICON_FOLDER);
        /// <summary>
        /// Keys ignore case, so two spellings of one path reach the same preview window.
        /// </summary>
        private readonly Dictionary<string, PreviewForm> previews = new Dictionary<string, PreviewForm>(StringComparer.OrdinalIgnoreCase);
        private readonly List<FileSystemWatcher> watchers = new List<FileSystemWatcher>();
        /// <summary>
        /// Set by a right click on a thumbnail and read by the context menu handlers. It stays null
        /// until the first right click.
        /// </summary>
        private IThumbnail clickedThumbnail;
        /// <summary>
        /// Set by a right click on a keyword node and read by MiDeleteKeyword_Click.
        /// </summary>
        private TreeNode clickedKeywordNode;

        public MainForm()
        {
            activateMessage = User32.RegisterWindowMessage(ACTIVATE_MESSAGE);
            InitializeComponent();

            // The order of these Add calls fixes the ICON_* indexes.
            imageList.Images.Add(Resources.FolderClosed);
            imageList.Images.Add(Resources.FolderLink);
            imageList.Images.Add(Resources.Keyword);

            indexer = new FileIndexer(ICON_FOLDER, ICON_LINK);
            // When the indexer raises FileSystemEventsEnable, every watcher in the list is
            // switched on or off together.
            indexer.FileSystemEventsEnable += enabled => watchers.ForEach(w => w.EnableRaisingEvents = enabled);
            // KeywordsIndexer fills keywordsNode with one child node per keyword.
            keywordsIndexer = new KeywordsIndexer(ICON_KEYWORD, keywordsNode);

            // A single setting gives both sides, so thumbnails are always square.
            int thumbnailSize = Settings.Instance.Basics.ThumbnailSize;
            thumbnailList.ThumbnailSize = new Size(thumbnailSize, thumbnailSize);
            thumbnailList.OutlineColor = Settings.Instance.Basics.ThumbnailOutlineColor;
            // The promotional block needs its image before ShowAds lays it out.
            thumbnailList.AdsImage = Resources.AdsImage;
            thumbnailList.AdsText = Resources.AdsText;
            thumbnailList.AdsUrl = Settings.Instance.Basics.AdsUrl;
            thumbnailList.ShowAds = true;
        }

        #region Commands the other windows call

        /// <summary>
        /// Turns the item's shown thumbnail to the transform, then keeps the transform.
        /// </summary>
        public void ApplyTransform(StorageItem item, string filename, RotateFlipType transform)
        {
            // If the item is not in the current list, only the stored transform changes.
            thumbnailList.FindThumbnail(item)?.ApplyTransform(transform);
            item.RotateFlipType = transform;
            // Storage is told of the change after the item is altered, and the list is repainted
            // so the turned thumbnail shows.
            Storage.Instance.NotifyChanged();
            thumbnailList.Invalidate();
        }

        public void OnPreviewFormClosed(PreviewForm form)
        {
            // Removing the entry lets the next OpenPreview for this file create a new window.
            previews.Remove(form.FileName);
        }

        public void RunCopyTo(params string[] filenames)
        {
            // A null result means the dialog was cancelled, and then nothing is copied.
            string folder = ShellApiHelpers.ShowFolderDialog(this, "Select Folder to Copy To", "copy-to");
            if (folder != null)
                CopyTo(filenames, folder);
        }

        /// <summary>
        /// Copies the files into the folder, keeping their names; a failure shows an error dialog
        /// and stops the copy.
        /// </summary>
        public void CopyTo(IEnumerable<string> filenames, string folder)
        {
            // Files copied before a failure stay in the folder.
            foreach (string filename in filenames)
            {
                try
                {
                    // File.Copy without overwrite throws when the folder already holds a file of
                    // that name. Such a name counts as a failure.
                    File.Copy(filename, Path.Combine(folder, Path.GetFileName(filename)));
                }
                catch (Exception e)
                {
                    ShellApiHelpers.ShowErrorDialog(this, "Unable to copy " + filename, e);
                    return;
                }
            }
        }

        /// <summary>
        /// Refreshes the keywords tree, and the list when it shows a keyword's designs.
        /// </summary>
        public void OnPossibleKeywordChange()
        {
            TreeNode selected = tvFolders.SelectedNode;
            // The keyword is kept by its text because Refresh rebuilds the child nodes, so the
            // selected node object is no longer the one in the tree.
            string keyword = selected?.Parent == keywordsNode ? selected.Text : null;
            keywordsIndexer.Refresh();
            // The keyword is found again by its text. If it was renamed or deleted, keywordsNode
            // is selected instead. For example, if the selected "red" is renamed to "crimson", no
            // child reads "red", so keywordsNode is selected. Selecting a node lets
            // TvFolders_AfterSelect rebuild the list.
            if (keyword != null)
                tvFolders.SelectedNode = keywordsNode.Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text == keyword) ?? keywordsNode;
            else if (selected == keywordsNode)
                ShowNode(keywordsNode);
        }

        public void ToggleFavorites(StorageItem item)
        {
            // Calling this a second time undoes the first call.
            if (Storage.Instance.IsFavorite(item))
                Storage.Instance.RemoveFromFavorites(item);
            else
                Storage.Instance.AddToFavorites(item);

            // The favorites list is rebuilt only while that node is shown.
            if (tvFolders.SelectedNode == favoritesNode)
                ShowNode(favoritesNode);
        }

        public void ShowPatternInfo(IWin32Window owner, IRenderable renderable, string filename)
        {
            FileInfo info = new FileInfo(filename);
            StringBuilder text = new StringBuilder();
            text.AppendLine("Location: " + info.DirectoryName);
            // N0 groups the thousands without decimals, so 1234567 reads "1,234,567" in an English
            // culture.
            text.AppendLine("Size: " + info.Length.ToString("N0") + " bytes");
            text.AppendLine("Created: " + info.CreationTime);
            text.AppendLine("Modified: " + info.LastWriteTime);
            StorageItem item = Storage.Instance.FindItem(filename);
            // The keyword, notes and transform lines appear only for files Storage knows.
            if (item != null)
            {
                text.AppendLine("Keywords: " + item.KeywordsString);
                text.AppendLine("Notes: " + item.Notes);
                text.AppendLine("Transform: " + item.RotateFlipType.ToHumanString());
            }
            // The renderable may be null, and then no metadata line is added.
            if (renderable?.Metadata != null)
                text.AppendLine(renderable.Metadata);

            ShellApiHelpers.ShowTaskDialog(owner, "File Information", info.Name, text.ToString(),
                TaskDialogStandardIcon.Information, TaskDialogStandardButtons.Ok);
        }

        #endregion

        #region Folders and lists

        /// <summary>
        /// Scans the folders of the settings into the tree, then watches them.
        /// </summary>
        private void IndexFolders()
        {
            // Watcher events are off while the index is rebuilt, so no change is applied to a
            // half-built index.
            indexer.FileSystemEventsEnabled = false;
            indexer.Cleanup();
            indexer.ResetIndex();

            // index counts the roots inserted. Each root goes in at the next position, so the
            // roots keep the order of the settings and sit above the fixed nodes. A directory
            // whose scan returns null is skipped and does not move index on. With three
            // directories where the second returns null, the roots land at positions 0 and 1.
            int index = 0;
            foreach (string dir in Settings.Instance.SearchDirectories)
            {
                TreeNode node = indexer.ScanDirectory(dir);
                if (node != null)
                    tvFolders.Nodes.Insert(index++, node);
            }
            // Take(index) takes exactly the roots just inserted. ToList copies them before the
            // loop walks them.
            foreach (TreeNode root in tvFolders.Nodes.Cast<TreeNode>().Take(index).ToList())
            {
                // Each folder source under every root, the root included, gets UpdateEmpty(false).
                foreach (TreeNode node in root.EnumerateAllChildren().Prepend(root))
                    (node.Tag as FolderFilesSource)?.UpdateEmpty(false);
            }

            // The old watchers are disposed before the new ones are made, so no old watcher keeps
            // raising events.
            watchers.ForEach(w => w.Dispose());
            watchers.Clear();
            foreach (string path in indexer.Indexes)
            {
                // One watcher per path in indexer.Indexes, subfolders included.
                // SynchronizingObject raises its events on the UI thread, so the handlers can
                // touch the tree and the list.
                FileSystemWatcher watcher = new FileSystemWatcher(path) { IncludeSubdirectories = true, SynchronizingObject = this };
                watcher.Created += Watcher_Changed;
                watcher.Changed += Watcher_Changed;
                watcher.Deleted += Watcher_Changed;
                // A rename passes both the old and the new path. The other events pass only the
                // path, with a null target.
                watcher.Renamed += (s, e) => OnFileSystemEvent(e.ChangeType, e.OldFullPath, e.FullPath);
                watchers.Add(watcher);
            }
            // Events come back on only after every watcher is in the list.
            indexer.FileSystemEventsEnabled = true;
            UpdateStatus();
        }

        private void Watcher_Changed(object sender, FileSystemEventArgs e)
        {
            OnFileSystemEvent(e.ChangeType, e.FullPath, null);
        }

        /// <summary>
        /// Updates the index; the list is shown again when the changed folder is in it.
        /// </summary>
        private void OnFileSystemEvent(WatcherChangeTypes change, string source, string target)
        {
            // The indexer returns the path that changed, or null when nothing in the index
            // changed.
            string changed = indexer.OnFileSystemEvent(change, source, target);
            UpdateStatus();
            // The list is rebuilt only when the shown node is a folder and Helpers.IsSubpathOf
            // matches the changed path against that folder's Path. Keywords, favorites and
            // duplicates are not rebuilt here.
            if (changed != null && tvFolders.SelectedNode?.Tag is FolderFilesSource shown && Helpers.IsSubpathOf(changed, shown.Path))
                ShowNode(tvFolders.SelectedNode);
        }

        private void UpdateStatus()
        {
            lblFilesCount.Text = HashStorage.Instance.FilesCount + " files indexed";
            // With no errors the label is empty, so nothing red shows.
            lblErrors.Text = indexer.Errors.Count == 0 ? "" : indexer.Errors.Count + " files could not be indexed";
            // The tooltip holds one line per error, in the form "path: message".
            lblErrors.ToolTipText = string.Join("\n", indexer.Errors.Select(error => error.Path + ": " + error.Message));
        }

        /// <summary>
        /// Selects the folder of LastSelectedDir, else the first node, and shows it.
        /// </summary>
        private void SelectStartNode()
        {
            // If the remembered folder is no longer indexed, the first node is used. That is the
            // first folder root, or keywordsNode when there are no roots, because Load adds the
            // fixed nodes before this runs.
            TreeNode node = indexer.GetNodeByPath(Settings.Instance.LastSelectedDir) ?? tvFolders.Nodes[0];
            // Clearing the selection first makes AfterSelect fire even when the node is already
            // selected, so the list is rebuilt after a settings change.
            tvFolders.SelectedNode = null;
            tvFolders.SelectedNode = node;
        }

        private void ShowNode(TreeNode node)
        {
            IEnumerable<string> files;
            if (node == favoritesNode)
                files = Storage.Instance.EnumerateFavorites();
            else if (node == duplicatesNode)
                files = Storage.Instance.EnumerateDuplicateItems().SelectMany(i => i.Files).Select(f => f.Path);
            else
                files = node.EnumerateFilesRecursive();

            // Nodes with no IFilesSource in Tag, the fixed nodes among them, get the formatted
            // resource text with the node's name.
            ShowFiles(files, (node.Tag as IFilesSource)?.EmptyDescription ?? string.Format(Resources.FileSourceNoContent, node.Text));
        }

        private void ShowFiles(IEnumerable<string> files, string noneText)
        {
            // Distinct runs before any thumbnail is made, so a file found twice, for example by
            // keyword and by notes, shows once. Files for which GetThumbnail returns null are left
            // out.
            List<IThumbnail> thumbnails = files.Distinct(StringComparer.OrdinalIgnoreCase)
                .Select(ThumbnailController.GetThumbnail).Where(t => t != null).ToList();
            thumbnailList.SetThumbnails(thumbnails, noneText);
        }

        /// <summary>
        /// Keywords, colours and file names, then notes; locked to the selected folder when the box
        /// is checked.
        /// </summary>
        private void RunSearch()
        {
            string text = tbSearch.Text.Trim();
            // An empty search leaves the current list as it is.
            if (text.Length == 0)
                return;

            // An empty scope means all folders. A folder path is used only when the box is checked
            // and the selected node is a folder.
            string scope = cbSearchLock.Checked && tvFolders.SelectedNode?.Tag is FolderFilesSource folder ? folder.Path : "";
            // Keyword results come first, then notes results. SearchNotes takes no scope, so its
            // results are filtered by scope here. SearchUseAnd decides how the parsed keywords
            // combine.
            IEnumerable<string> files = Storage.Instance.Search(Storage.ParseKeywords(text), scope, Settings.Instance.Basics.SearchUseAnd)
                .Concat(Storage.Instance.SearchNotes(text).Where(f => scope == "" || Helpers.IsSubpathOf(f, scope)));
            ShowFiles(files, "No designs match \"" + text + "\".");
        }

        private void OpenPreview(IThumbnail thumbnail)
        {
            // An open preview is restored from minimised and activated instead of opening a second
            // window.
            if (previews.TryGetValue(thumbnail.Filename, out PreviewForm open))
            {
                if (open.WindowState == FormWindowState.Minimized)
                    open.WindowState = FormWindowState.Normal;
                open.Activate();
                return;
            }

            StorageItem item = FindItem(thumbnail);
            // Without a storage item no preview can be built, so an error shows and no window
            // opens.
            if (item == null)
            {
                ShellApiHelpers.ShowErrorDialog(this, "Unable to open " + thumbnail.Filename, "The file could not be read.");
                return;
            }
            PreviewForm form = new PreviewForm(thumbnail.Filename, this, item);
            // The window is registered before it is shown, so OnPreviewFormClosed always finds the
            // entry.
            previews.Add(thumbnail.Filename, form);
            form.Show();
        }

        /// <summary>
        /// The thumbnail's item, else the one Storage holds for the file once it is indexed.
        /// </summary>
        private static StorageItem FindItem(IThumbnail thumbnail)
        {
            // The thumbnail's own item is tried first, then Storage's entry for the path.
            StorageItem item = thumbnail.Item ?? Storage.Instance.FindItem(thumbnail.Filename);
            if (item == null)
            {
                // If the file is still unknown, it is indexed now and Storage gets the new hash
                // before the second lookup. A null hash leaves the item null.
                FileHash hash = HashStorage.Instance.OnFileIndexed(thumbnail.Filename);
                if (hash != null)
                {
                    Storage.Instance.OnFileIndexed(hash);
                    item = Storage.Instance.FindItem(thumbnail.Filename);
                }
            }
            return item;
        }

        /// <summary>
        /// In selection mode the checked thumbnails, else the clicked one.
        /// </summary>
        private List<IThumbnail> TargetThumbnails()
        {
            // Callers always get a list. Outside selection mode it holds just the right-clicked
            // thumbnail.
            return thumbnailList.IsSelectionMode ? thumbnailList.SelectedThumbnails().ToList() : new List<IThumbnail> { clickedThumbnail };
        }

        protected override void WndProc(ref Message m)
        {
            // This message arrives when a second start broadcasts it. The window is restored from
            // minimised and brought forward, and the message still reaches base.WndProc.
            if ((uint)m.Msg == activateMessage)
            {
                if (WindowState == FormWindowState.Minimized)
                    WindowState = FormWindowState.Normal;
                User32.SwitchToThisWindow(Handle, true);
            }
            base.WndProc(ref m);
        }

        #endregion

        #region Event handlers

        private void MainForm_Load(object sender, EventArgs e)
        {
            // The licence check has let start-up go on.
            Settings.SetLicenseFormats();
            // The fixed nodes go in first, and IndexFolders then inserts the folder roots above
            // them.
            tvFolders.Nodes.AddRange(new[] { keywordsNode, favoritesNode, duplicatesNode });
            // Keywords are refreshed after indexing, and the start node is selected last so that
            // its list sees the full index.
            IndexFolders();
            keywordsIndexer.Refresh();
            SelectStartNode();
        }

        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The watchers are disposed on close so that they raise no more events on this form.
            watchers.ForEach(w => w.Dispose());
        }

        private void TvFolders_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Only folder nodes update LastSelectedDir. The fixed nodes and keyword nodes leave it
            // unchanged.
            if (e.Node.Tag is FolderFilesSource folder)
                Settings.Instance.LastSelectedDir = folder.Path;
            if (Settings.Instance.ExpandOnSelect)
                e.Node.Expand();
            ShowNode(e.Node);
        }

        private void TvFolders_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // The keyword menu opens only for a right click on a keyword node. keywordsNode itself
            // and folder nodes get no menu.
            if (e.Button == MouseButtons.Right && e.Node.Parent == keywordsNode)
            {
                clickedKeywordNode = e.Node;
                cmsKeyword.Show(tvFolders, e.Location);
            }
        }

        /// <summary>
        /// Only keywords can be renamed.
        /// </summary>
        private void TvFolders_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            // keywordsNode has no parent, so it cannot be renamed either.
            e.CancelEdit = e.Node.Parent != keywordsNode;
        }

        /// <summary>
        /// The tree keeps the old text: a refused name stays out, and a renamed keyword's nodes are
        /// built again.
        /// </summary>
        private void TvFolders_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            // The edit is always cancelled. A null label means the user dropped the edit, and an
            // unchanged label needs no work.
            e.CancelEdit = true;
            if (e.Label == null || e.Label == e.Node.Text)
                return;

            // An invalid name shows a message and the keyword keeps its old text.
            if (!Storage.ValidateKeyword(e.Label))
            {
                MessageBox.Show(this, "A keyword is one word: it cannot be empty or hold spaces, commas or semicolons.",
                    "Rename Keyword", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // After the rename, the keyword nodes are rebuilt. If the renamed node was selected,
            // OnPossibleKeywordChange falls back to keywordsNode.
            keywordsIndexer.RenameKeyword(e.Node.Text, e.Label);
            OnPossibleKeywordChange();
        }

        private void MiDeleteKeyword_Click(object sender, EventArgs e)
        {
            // Any answer but Yes leaves the keyword as it is.
            if (ShellApiHelpers.ShowYesNoDialog(this, "Delete Keyword", "Delete the keyword \"" + clickedKeywordNode.Text + "\"?",
                    "It is taken off every design that has it.", TaskDialogStandardIcon.Warning) != TaskDialogResult.Yes)
                return;

            keywordsIndexer.DeleteKeyword(clickedKeywordNode.Text);
            // The node is removed directly and the tree is not rebuilt.
            clickedKeywordNode.Remove();
        }

        private void TbSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // SuppressKeyPress keeps the Enter key from reaching the text box.
                e.SuppressKeyPress = true;
                RunSearch();
            }
        }

        private void BtnSearch_Click(object sender, EventArgs e)
        {
            RunSearch();
        }

        private void ThumbnailList_ThumbnailClicked(object sender, ThumbnailClickedEvertArgs e)
        {
            // A left click opens the preview. A right click stores the thumbnail and opens the
            // menu at the click point. Other buttons do nothing.
            if (e.Buttons == MouseButtons.Left)
            {
                OpenPreview(e.Thumbnail);
            }
            else if (e.Buttons == MouseButtons.Right)
            {
                clickedThumbnail = e.Thumbnail;
                cmsThumbnail.Show(thumbnailList, e.Location);
            }
        }

        private void ThumbnailList_AdHyperlinkClicked(object sender, EventArgs e)
        {
            ShellApiHelpers.OpenUrl(this, thumbnailList.AdsUrl);
        }

        private void CmsThumbnail_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The two open-in items are enabled only for applications that AppsHelper reports as
            // installed.
            miOpenInPsd.Enabled = AppsHelper.Instance.IsPSDesignerInstalled;
            miOpenInPsp.Enabled = AppsHelper.Instance.IsPSPremiumInstalled;
            // The favorites text is set each time the menu opens, from the right-clicked file's
            // state at that moment.
            miFavorites.Text = Storage.Instance.IsFavorite(clickedThumbnail.Filename) ? Resources.MenuRemoveFromFavorites : Resources.MenuAddToFavorites;
        }

        private void MiPreview_Click(object sender, EventArgs e)
        {
            OpenPreview(clickedThumbnail);
        }

        private void MiOpenFile_Click(object sender, EventArgs e)
        {
            ShellApiHelpers.OpenFile(this, clickedThumbnail.Filename);
        }

        private void MiShowInFolder_Click(object sender, EventArgs e)
        {
            ShellApiHelpers.OpenInExplorer(this, clickedThumbnail.Filename);
        }

        private void MiOpenInPsd_Click(object sender, EventArgs e)
        {
            // This item acts only on the right-clicked file, even in selection mode.
            AppsHelper.Instance.OpenInPsd(this, clickedThumbnail.Filename);
        }

        private void MiOpenInPsp_Click(object sender, EventArgs e)
        {
            // This item opens every target file, so in selection mode all checked thumbnails go in
            // one call.
            AppsHelper.Instance.OpenInPsp(this, TargetThumbnails().Select(t => t.Filename));
        }

        private void MiCopyTo_Click(object sender, EventArgs e)
        {
            // The copy follows the selection rule of TargetThumbnails.
            RunCopyTo(TargetThumbnails().Select(t => t.Filename).ToArray());
        }

        private void MiFavorites_Click(object sender, EventArgs e)
        {
            // FindItem may index the file now. If it still finds no item, nothing changes.
            StorageItem item = FindItem(clickedThumbnail);
            if (item != null)
                ToggleFavorites(item);
        }

        private void MiRegenerate_Click(object sender, EventArgs e)
        {
            // Every target thumbnail is rebuilt with ThumbnailController.RegenerateThumbnail.
            thumbnailList.UpdateThumbnails(TargetThumbnails(), ThumbnailController.RegenerateThumbnail);
        }

        private void MiOpenZip_Click(object sender, EventArgs e)
        {
            string path = ShellApiHelpers.ShowOpenDialog(this, "zip-viewer", "ZIP Archives", "zip");
            if (path == null)
                return;

            try
            {
                // Errors from building or showing the viewer go to the error dialog below and do
                // not end the program.
                using (ZipViewerForm form = new ZipViewerForm(path))
                    form.ShowDialog(this);
            }
            catch (Exception ex)
            {
                ShellApiHelpers.ShowErrorDialog(this, "Unable to open the archive " + path, ex);
            }
        }

        private void MiImportKeywords_Click(object sender, EventArgs e)
        {
            string path = ShellApiHelpers.ShowOpenDialog(this, "import-keywords", "Keywords", "json");
            if (path == null)
                return;

            try
            {
                Storage.Instance.Import(path);
                // Keywords are refreshed only after a successful import.
                OnPossibleKeywordChange();
            }
            catch (Exception ex)
            {
                ShellApiHelpers.ShowErrorDialog(this, "Unable to import keywords from " + path, ex);
            }
        }

        private void MiExportKeywords_Click(object sender, EventArgs e)
        {
            string path = ShellApiHelpers.ShowSaveDialog(this, "export-keywords", "Keywords", "json", ".json");
            if (path == null)
                return;

            try
            {
                // A failed export shows an error dialog instead of throwing.
                Storage.Instance.Export(path);
            }
            catch (Exception ex)
            {
                ShellApiHelpers.ShowErrorDialog(this, "Unable to export keywords to " + path, ex);
            }
        }

        private void MiRemoveAllKeywords_Click(object sender, EventArgs e)
        {
            if (ShellApiHelpers.ShowYesNoDialog(this, "Remove All Keywords", "Remove all keywords, notes and favorites?",
                    "This cannot be undone; export the keywords first to keep a copy.", TaskDialogStandardIcon.Warning) != TaskDialogResult.Yes)
                return;

            // Purge runs only after a Yes, and the keyword tree is refreshed to show it.
            Storage.Instance.Purge();
            OnPossibleKeywordChange();
        }

        private void MiExit_Click(object sender, EventArgs e)
        {
            // Closing the form runs MainForm_FormClosed, which disposes the watchers.
            Close();
        }

        private void MiSettings_Click(object sender, EventArgs e)
        {
            using (SettingsForm form = new SettingsForm())
            {
                // Only OK applies the settings. Cancel leaves every setting as it was.
                if (form.ShowDialog(this) == DialogResult.OK)
                    ApplySettings(form);
            }
        }

        /// <summary>
        /// Takes the settings window's values, saves them and indexes the folders again.
        /// </summary>
        private void ApplySettings(SettingsForm form)
        {
            Settings settings = Settings.Instance;
            settings.SearchDirectories = form.IndexDirectories.ToList();
            settings.OpenableFormats = form.SelectedFormats.ToList();
            settings.ExpandOnSelect = form.ExpandOnSelect;
            settings.DeleteTrash = form.DeleteTrash;
            settings.ShowFormatOverlays = form.ShowFormatOverlays;
            settings.IgnoreTheExtension = form.IgnoreTheExtension;
            settings.TheDesignsToBeInTheSameFolder = form.TheDesignsToBeInTheSameFolder;
            // The settings are saved before re-indexing, so the new folders and formats are stored
            // even if indexing fails.
            Settings.Save();

            IndexFolders();
            keywordsIndexer.Refresh();
            // If the remembered folder was taken out of the directories, SelectStartNode falls
            // back to the first node.
            SelectStartNode();
        }

        private void MiSynchronize_Click(object sender, EventArgs e)
        {
            using (SyncForm form = new SyncForm(this))
                form.ShowDialog(this);
        }

        private void MiSelectionMode_CheckedChanged(object sender, EventArgs e)
        {
            // The list's selection mode follows the menu's check mark, which changes on each
            // click.
            thumbnailList.IsSelectionMode = miSelectionMode.Checked;
        }

        private void MiHelp_Click(object sender, EventArgs e)
        {
            ShellApiHelpers.OpenHelp(this, HELP_TAG);
        }

        private void MiAbout_Click(object sender, EventArgs e)
        {
            // Passing false makes the closing button read Close.
            using (AboutForm form = new AboutForm(false))
                form.ShowDialog(this);
        }

        #endregion
    }
}
