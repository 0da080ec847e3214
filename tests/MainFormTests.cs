/*
 * Drives the main window and its dialogs on designs written to fresh temporary folders, reaching
 * private controls, fields and click handlers by name through TestEnvironment and reflection. Each
 * test opens the form with Open, which points the shared Settings at its folders, shows the form
 * and waits until no shown thumbnail is still scheduled. Steps that change what the list shows
 * wait the same way before reading it. Storage, Settings and HashStorage are singletons shared by
 * all tests, so keywords get random suffixes and changed settings are put back in finally blocks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BravoRa.FilesSources;
using BravoRa.Tagging;
using BravoRa.Thumbnails;
using BravoRa.UI;
using Xunit;

namespace BravoRa.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test and calls Dispose after it, so each test works on
    /// its own form.
    /// </summary>
    public class MainFormTests : IDisposable
    {
        private MainForm form;

        public void Dispose()
        {
            // The null checks cover tests that never open the window.
            form?.Close();
            form?.Dispose();
        }

        /// <summary>
        /// The main window on the folders, as the program starts it, with its thumbnails loaded.
        /// </summary>
        private MainForm Open(params string[] folders)
        {
            TestEnvironment.UseWindowsFormsContext();
            // The settings are filled in before the form is built, and the tests expect it to
            // start on these folders with the first one selected.
            Settings.Instance.SearchDirectories = folders.ToList();
            Settings.Instance.LastSelectedDir = folders[0];
            form = new MainForm();
            form.Show();
            WaitForThumbnails();
            return form;
        }

        private void WaitForThumbnails()
        {
            // Any state other than Scheduled ends the wait for that thumbnail.
            TestEnvironment.WaitFor(() => Shown().All(t => t.State != ThumbnailState.Scheduled));
        }

        private ThumbnailList List => TestEnvironment.Field<ThumbnailList>(form, "thumbnailList");

        private TreeView Tree => TestEnvironment.Field<TreeView>(form, "tvFolders");

        private List<IThumbnail> Shown()
        {
            // The list keeps its thumbnails privately, each inside a wrapper whose Thumbnail
            // property is read back by reflection. The field is read afresh on each call, so the
            // result matches the list as it is now.
            var wrappers = (IEnumerable)typeof(ThumbnailList).GetField("thumbnails", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(List);
            return wrappers.Cast<object>().Select(w => (IThumbnail)w.GetType().GetProperty("Thumbnail").GetValue(w)).ToList();
        }

        /// <summary>
        /// The names are sorted, so the expected arrays can be written in alphabetical order.
        /// </summary>
        private IEnumerable<string> ShownNames() => Shown().Select(t => t.Name).OrderBy(n => n);

        /// <summary>
        /// Exactly one top-level node must carry the text, or Single throws.
        /// </summary>
        private TreeNode Node(string text) => Tree.Nodes.Cast<TreeNode>().Single(n => n.Text == text);

        private IEnumerable<string> Keywords() => Node("Keywords").Nodes.Cast<TreeNode>().Select(n => n.Text);

        /// <summary>
        /// Six hex digits of a new GUID keep this test's keywords apart from those other tests
        /// leave in the shared Storage.
        /// </summary>
        private static string Unique(string word) => word + Guid.NewGuid().ToString("N").Substring(0, 6);

        private static StorageItem Item(string file) => Storage.Instance.FindItem(file);

        /// <summary>
        /// Tags the design as its preview does.
        /// </summary>
        private void Tag(string file, string keywords)
        {
            // The keywords are set, Storage is told of the change, and then the form rebuilds the
            // Keywords tree, which Keywords() reads afterwards.
            Item(file).KeywordsString = keywords;
            Storage.Instance.NotifyChanged();
            form.OnPossibleKeywordChange();
        }

        private IEnumerable<string> Search(string text)
        {
            TestEnvironment.Field<TextBox>(form, "tbSearch").Text = text;
            TestEnvironment.Field<Button>(form, "btnSearch").PerformClick();
            WaitForThumbnails();
            return ShownNames();
        }

        /// <summary>
        /// Edits the node's text in the tree.
        /// </summary>
        private void Rename(TreeNode node, string text)
        {
            // BeginEdit shows the tree's edit box as its single TextBox child; EndEdit(false)
            // commits the typed text, which the form then accepts or refuses.
            node.BeginEdit();
            Tree.Controls.OfType<TextBox>().Single().Text = text;
            node.EndEdit(false);
        }

        private void Select(TreeNode node)
        {
            // Selecting a node makes the list show that node's source, hence the wait.
            Tree.SelectedNode = node;
            WaitForThumbnails();
        }

        [Fact]
        public void ShowsTheFolderTreeThumbnailsAndPreview()
        {
            string folder = TestEnvironment.NewFolder();
            string peak = Designs.Write(folder, "peak", ".hqf");
            Designs.Write(folder, "flower", ".pes");
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            Designs.Write(Path.Combine(folder, "sub"), "corner", ".dst");
            Directory.CreateDirectory(Path.Combine(folder, "empty"));
            Open(folder);

            // The first root node is the indexed folder, and the three fixed nodes follow it.
            TreeNode root = Tree.Nodes[0];
            Assert.Equal(folder, ((FolderFilesSource)root.Tag).Path);
            Assert.Equal(new[] { "Keywords", "Favorites", "Duplicates" }, Tree.Nodes.Cast<TreeNode>().Skip(1).Select(n => n.Text));
            // corner lies in the sub folder, yet it is listed with the root folder's designs.
            Assert.Equal(new[] { "corner", "flower", "peak" }, ShownNames());
            Assert.All(Shown(), t => Assert.Equal(ThumbnailState.Loaded, t.State));

            // The empty folder is greyed out. Selecting it shows that source's own empty text and
            // records the folder as the last one selected; nothing loads, so there is no wait.
            TreeNode empty = root.Nodes.Cast<TreeNode>().Single(n => n.Text == "empty");
            Assert.Equal(SystemColors.GrayText, empty.ForeColor);
            Tree.SelectedNode = empty;
            Assert.True(List.IsEmpty);
            Assert.Equal(((IFilesSource)empty.Tag).EmptyDescription, TestEnvironment.Field<string>(List, "noneText"));
            Assert.Equal(Path.Combine(folder, "empty"), Settings.Instance.LastSelectedDir);

            Tree.SelectedNode = root;
            WaitForThumbnails();
            IThumbnail thumbnail = Shown().Single(t => t.Filename == peak);
            var click = new ThumbnailClickedEvertArgs(thumbnail, MouseButtons.Left, Point.Empty);
            // The same thumbnail is clicked twice, yet only one preview window must open.
            TestEnvironment.Call(form, "ThumbnailList_ThumbnailClicked", List, click);
            TestEnvironment.Call(form, "ThumbnailList_ThumbnailClicked", List, click);
            PreviewForm preview = Application.OpenForms.OfType<PreviewForm>().Single();
            Assert.Equal(peak, preview.FileName);
            // Still rendering: a turn does nothing yet.
            TestEnvironment.Call(preview, "MiRotateClockwise_Click", null, EventArgs.Empty);
            Assert.Equal(RotateFlipType.RotateNoneFlipNone, TestEnvironment.Field<RotateFlipType>(preview, "transform"));
            // Closing the preview removes it from the form's open previews.
            preview.Close();
            Assert.Empty(TestEnvironment.Field<IDictionary>(form, "previews"));
        }

        [Fact]
        public void ApplyTransformTurnsTheThumbnailAndKeepsTheTurn()
        {
            string folder = TestEnvironment.NewFolder();
            string peak = Designs.Write(folder, "peak", ".hqf");
            Open(folder);
            BaseThumbnail thumbnail = (BaseThumbnail)Shown().Single();

            // Rotate90FlipNone has the value 1 in RotateFlipType, which is what storage.json must
            // hold as Transform; the thumbnail shows the apex at the right edge, a fifth of the
            // way down.
            form.ApplyTransform(thumbnail.Item, peak, RotateFlipType.Rotate90FlipNone);
            Bitmap image = (Bitmap)thumbnail.Image;
            int n = image.Width;
            Assert.True(FormatTests.HasInk(image, n * 9 / 10, n / 10, n, n * 3 / 10), "the peak turned to the right");
            Assert.Contains("\"Transform\":1", File.ReadAllText(Path.Combine(Settings.GetSettingsDirectory(), "storage.json")));
        }

        [Fact]
        public void CopiesFilesAndKeepsNotes()
        {
            string folder = TestEnvironment.NewFolder(), target = TestEnvironment.NewFolder();
            string peak = Designs.Write(folder, "peak", ".hqf");
            Open(folder);
            // The copy must match the original byte for byte, the mark included.
            form.CopyTo(new[] { peak }, target);
            Assert.Equal(File.ReadAllBytes(peak), File.ReadAllBytes(Path.Combine(target, "peak.hqf")));

            StorageItem item = Shown().Single().Item;
            using (NotesForm notes = new NotesForm(item, peak))
            {
                TestEnvironment.Field<TextBox>(notes, "tbNotes").Text = "a tiny butterfly";
                // ShowDialog blocks until the window closes, so it runs inside Answer, which
                // replies OK.
                TestEnvironment.Answer("OK", () => notes.ShowDialog(form));
            }
            Assert.Equal("a tiny butterfly", item.Notes);
            // A search for the word in capitals still finds the lower-case note.
            Assert.Contains(peak, Storage.Instance.SearchNotes("BUTTERFLY"));
        }

        [Fact]
        public void FilesSourcesListTheirDesigns()
        {
            string folder = TestEnvironment.NewFolder();
            string peak = Designs.Write(folder, "peak", ".hqf");
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "not a design");
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            Designs.Write(Path.Combine(folder, "sub"), "corner", ".dst");
            FileIndexer indexer = new FileIndexer(0, 1);
            // The folder is scanned without the form; the node's Tag holds the folder's files
            // source.
            TreeNode node = indexer.ScanDirectory(folder);
            FolderFilesSource source = (FolderFilesSource)node.Tag;

            // Only the design directly in the folder is listed: the text file is not a design, and
            // the subfolder's corner belongs to that subfolder's node.
            Assert.Equal(new[] { peak }, source.GetFilenames());
            File.Delete(peak);
            // UpdateEmpty looks at the folder again after the delete, and the node turns grey.
            source.UpdateEmpty(false);
            Assert.True(source.IsEmpty);
            Assert.Equal(SystemColors.GrayText, node.ForeColor);

            string keyword = "kw" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string corner = Path.Combine(folder, "sub", "corner.dst");
            // The keyword is set straight in Storage, with no form involved, and the keyword
            // source still finds the design in the subfolder.
            Storage.Instance.FindItem(corner).KeywordsString = keyword;
            Assert.Equal(new[] { corner }, new KeywordFilesSource(keyword, null).GetFilenames());
        }

        [Fact]
        public void SearchesByKeywordsNotesAndTheUntaggedInTheKeywordsTree()
        {
            string folder = TestEnvironment.NewFolder(), other = TestEnvironment.NewFolder();
            string rose = Unique("rose"), leaf = Unique("leaf");
            string[] files = new[] { "a", "b", "c", "d" }.Select(name => Designs.Write(folder, name, ".hqf")).ToArray();
            string e = Designs.Write(other, "e", ".hqv");
            Open(folder, other);
            // Three designs in the first folder and e in the second get rose, and c gets leaf as
            // well; d stays untagged, with only a note.
            Tag(files[0], rose);
            Tag(files[1], rose);
            Tag(files[2], rose + " " + leaf);
            Tag(e, rose);
            Item(files[3]).Notes = "a tiny butterfly";

            Assert.Contains(rose, Keywords());
            Assert.Contains(leaf, Keywords());
            Select(Node("Keywords").Nodes.Cast<TreeNode>().Single(n => n.Text == leaf));
            Assert.Equal(new[] { "c" }, ShownNames());
            Select(Node("Keywords"));
            // The Keywords node shows at least the four tagged designs; files tagged by other
            // tests may be listed with them.
            Assert.Subset(new HashSet<string>(ShownNames()), new HashSet<string> { "a", "b", "c", "e" });

            bool useAnd = Settings.Instance.Basics.SearchUseAnd;
            try
            {
                // With AND, every word must match, and only c has both rose and leaf. With OR,
                // either word matches, giving a, b, c and e. Notes are searched too, so butterfly
                // finds d.
                Settings.Instance.Basics.SearchUseAnd = true;
                Assert.Equal(new[] { "c" }, Search(rose + " " + leaf));
                Settings.Instance.Basics.SearchUseAnd = false;
                Assert.Equal(new[] { "a", "b", "c", "e" }, Search(rose + " " + leaf));
                Assert.Equal(new[] { "d" }, Search("butterfly"));

                Select(Tree.Nodes[0]);
                // With the lock on, the search stays within the selected folder, so e, which lies
                // in the other folder, drops out.
                TestEnvironment.Field<CheckBox>(form, "cbSearchLock").Checked = true;
                Assert.Equal(new[] { "a", "b", "c" }, Search(rose));
                // The empty-search pattern lists the untagged designs: d is the only one of the
                // four without keywords.
                Assert.Equal(new[] { "d" }, Search(Storage.EMPTY_SEARCH_PATTERN));
            }
            finally
            {
                Settings.Instance.Basics.SearchUseAnd = useAnd;
            }
        }

        [Fact]
        public void RenamesMergesRefusesAndDeletesKeywords()
        {
            string folder = TestEnvironment.NewFolder();
            string rose = Unique("rose"), leaf = Unique("leaf");
            string a = Designs.Write(folder, "a", ".hqf"), c = Designs.Write(folder, "c", ".hqf");
            Open(folder);
            Tag(a, rose);
            Tag(c, rose + " " + leaf);
            TreeNode leafNode = Node("Keywords").Nodes.Cast<TreeNode>().Single(n => n.Text == leaf);

            // A name with a space is refused with a message, which is answered OK, and leaf stays
            // on c.
            TestEnvironment.Answer("OK", () => Rename(leafNode, "a b"));
            Assert.Contains(leaf, Item(c).Keywords);

            // Renaming leaf to an existing keyword merges the two: c keeps rose only once, and
            // leaf leaves the tree.
            Rename(leafNode, rose);
            Assert.Equal(new[] { rose }, Item(c).Keywords);
            Assert.DoesNotContain(leaf, Keywords());

            // The delete handler acts on the node the context menu was opened on, so that field is
            // set here directly.
            typeof(MainForm).GetField("clickedKeywordNode", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(form, Node("Keywords").Nodes.Cast<TreeNode>().Single(n => n.Text == rose));
            // Once confirmed with Yes, rose is removed from every design and from the tree.
            TestEnvironment.Answer("Yes", () => TestEnvironment.Call(form, "MiDeleteKeyword_Click", null, EventArgs.Empty));
            Assert.Empty(Item(a).Keywords);
            Assert.Empty(Item(c).Keywords);
            Assert.DoesNotContain(rose, Keywords());
        }

        [Fact]
        public void ListsFavoritesAndDuplicates()
        {
            string folder = TestEnvironment.NewFolder();
            string a = Designs.Write(folder, "a", ".hqf"), b = Designs.Write(folder, "b", ".hqf");
            // The copies share a's bytes, mark included, so the three are duplicates, while b has
            // a mark of its own.
            File.Copy(a, Path.Combine(folder, "copy.hqf"));
            File.Copy(a, Path.Combine(folder, "other.hqf"));
            Open(folder);

            form.ToggleFavorites(Item(b));
            Select(Node("Favorites"));
            Assert.Contains("b", ShownNames());
            // Toggling again removes b, and the Favorites list updates while that node stays
            // selected.
            form.ToggleFavorites(Item(b));
            WaitForThumbnails();
            Assert.DoesNotContain("b", ShownNames());

            Select(Node("Duplicates"));
            // The Duplicates node shows at least all three copies, and never b.
            Assert.Subset(new HashSet<string>(Shown().Select(t => t.Filename)),
                new HashSet<string> { a, Path.Combine(folder, "copy.hqf"), Path.Combine(folder, "other.hqf") });
            Assert.DoesNotContain(b, Shown().Select(t => t.Filename));
        }

        [Fact]
        public void ExportRemoveAllAndImportBringTheKeywordsBack()
        {
            string folder = TestEnvironment.NewFolder();
            string rose = Unique("rose");
            string a = Designs.Write(folder, "a", ".hqf");
            Open(folder);
            Tag(a, rose);
            string file = Path.Combine(TestEnvironment.NewFolder(), "keywords.json");
            // The export is taken while a still carries rose.
            Storage.Instance.Export(file);

            // Once confirmed with Yes, every keyword is removed.
            TestEnvironment.Answer("Yes", () => TestEnvironment.Call(form, "MiRemoveAllKeywords_Click", null, EventArgs.Empty));
            Assert.Empty(Item(a).Keywords);
            Assert.DoesNotContain(rose, Keywords());

            Storage.Instance.Import(file);
            // After the import the form is told of the change, as Tag does, so the tree shows rose
            // again.
            form.OnPossibleKeywordChange();
            Assert.Equal(new[] { rose }, Item(a).Keywords);
            Assert.Contains(rose, Keywords());
        }

        /// <summary>
        /// OK in the settings window: a folder added, a subfolder refused, a format and the badges
        /// turned off, then the folders indexed again.
        /// </summary>
        [Fact]
        public void AppliesTheSettingsAndIndexesAgain()
        {
            string folder = TestEnvironment.NewFolder(), added = TestEnvironment.NewFolder();
            Designs.Write(folder, "peak", ".hqf");
            Designs.Write(folder, "flower", ".pes");
            Designs.Write(added, "corner", ".dst");
            Open(folder);
            try
            {
                using (SettingsForm settings = new SettingsForm())
                {
                    settings.Show();
                    // The subfolder need not exist: its path inside an indexed folder is enough to
                    // be refused, with the resource message naming both paths.
                    string refused = (string)TestEnvironment.Call(settings, "ValidateDirectoryErrors", Path.Combine(folder, "sub"));
                    Assert.Equal(string.Format(Properties.Resources.IndexDirSubdirOfExisting, Path.Combine(folder, "sub"), folder), refused);
                    TestEnvironment.Field<ListView>(settings, "lvIndexedDirs").Items.Add(new ListViewItem(added) { Tag = added });
                    TestEnvironment.Field<ListView>(settings, "lvFormats").Items.Cast<ListViewItem>().Single(i => i.Text == ".pes").Checked = false;
                    TestEnvironment.Field<CheckBox>(settings, "cbFormatOverlays").Checked = false;
                    TestEnvironment.Call(form, "ApplySettings", settings);
                }

                Assert.Equal(new[] { folder, added }, Settings.Instance.SearchDirectories);
                Assert.DoesNotContain(".pes", Settings.Instance.OpenableFormats);
                Assert.False(Settings.Instance.ShowFormatOverlays);
                // The first two root nodes are the two folders, in order.
                Assert.Equal(new[] { folder, added }, Tree.Nodes.Cast<TreeNode>().Take(2).Select(n => ((FolderFilesSource)n.Tag).Path));
                WaitForThumbnails();
                // Only peak shows: .pes is no longer an openable format, and corner lies in the
                // added folder while the first folder stays selected.
                Assert.Equal(new[] { "peak" }, ShownNames());
            }
            finally
            {
                // Put back for the other tests: the badges on and all eight formats openable.
                Settings.Instance.ShowFormatOverlays = true;
                Settings.Instance.OpenableFormats = Designs.Extensions.ToList();
            }
        }

        [Fact]
        public void FollowsTheWatchedFolders()
        {
            string folder = TestEnvironment.NewFolder();
            string peak = Designs.Write(folder, "peak", ".hqf");
            Open(folder);

            // The design is written in another folder and copied in; the window must pick it up
            // through its watch, with no rescan.
            string copy = Designs.Write(TestEnvironment.NewFolder(), "flower", ".pes");
            File.Copy(copy, Path.Combine(folder, "flower.pes"));
            TestEnvironment.WaitFor(() => ShownNames().Contains("flower"));

            // Renames and deletes appear in the list once the watch catches up, and WaitFor polls
            // until they do.
            File.Move(peak, Path.Combine(folder, "renamed.hqf"));
            TestEnvironment.WaitFor(() => ShownNames().SequenceEqual(new[] { "flower", "renamed" }));

            File.Delete(Path.Combine(folder, "flower.pes"));
            TestEnvironment.WaitFor(() => ShownNames().SequenceEqual(new[] { "renamed" }));

            Directory.CreateDirectory(Path.Combine(folder, "new"));
            TestEnvironment.WaitFor(() => Tree.Nodes[0].Nodes.Cast<TreeNode>().Any(n => n.Text == "new"));

            // The subfolders of a renamed folder are followed under their new paths.
            FileIndexer indexer = TestEnvironment.Field<FileIndexer>(form, "indexer");
            Directory.CreateDirectory(Path.Combine(folder, "new", "sub"));
            TestEnvironment.WaitFor(() => indexer.GetNodeByPath(Path.Combine(folder, "new", "sub")) != null);
            Directory.Move(Path.Combine(folder, "new"), Path.Combine(folder, "moved"));
            TestEnvironment.WaitFor(() => Tree.Nodes[0].Nodes.Cast<TreeNode>().Any(n => n.Text == "moved"));
            Directory.CreateDirectory(Path.Combine(folder, "moved", "sub", "deep"));
            TestEnvironment.WaitFor(() => indexer.GetNodeByPath(Path.Combine(folder, "moved", "sub", "deep")) != null);
        }

        /// <summary>
        /// In selection mode Ctrl+A checks every thumbnail, and the context menu's commands act on
        /// the checked ones.
        /// </summary>
        [Fact]
        public void ContextMenuActsOnTheSelection()
        {
            string folder = TestEnvironment.NewFolder(), target = TestEnvironment.NewFolder();
            string log = Path.Combine(target, "opened.txt");
            string[] files = { Designs.Write(folder, "a", ".hqf"), Designs.Write(folder, "b", ".pes") };
            Open(folder);
            // The program path is saved here and put back in finally. Meanwhile it points at the
            // project's pattern-program, and the log named in PATTERN_PROGRAM_LOG is expected to
            // hold one line for each file it was given.
            string premium = Settings.Instance.Basics.PSPExePath;
            Settings.Instance.Basics.PSPExePath = Path.Combine(TestEnvironment.ProjectRoot, "stubs", "pattern-program", "pattern-program");
            Environment.SetEnvironmentVariable("PATTERN_PROGRAM_LOG", log);
            try
            {
                TestEnvironment.Field<ToolStripMenuItem>(form, "miSelectionMode").PerformClick();
                Assert.True(List.IsSelectionMode);
                // Ctrl+A goes straight to the list's key handler, and every shown thumbnail
                // becomes selected, in list order.
                TestEnvironment.Call(List, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.A));
                List<IThumbnail> before = Shown();
                Assert.Equal(before, List.SelectedThumbnails());
                // A right click opens the thumbnail menu, which is closed at once because its
                // commands are called directly.
                TestEnvironment.Call(form, "ThumbnailList_ThumbnailClicked", List, new ThumbnailClickedEvertArgs(before[0], MouseButtons.Right, Point.Empty));
                TestEnvironment.Field<ContextMenuStrip>(form, "cmsThumbnail").Close();

                TestEnvironment.Call(form, "MiOpenInPsp_Click", null, EventArgs.Empty);
                TestEnvironment.WaitFor(() => File.Exists(log) && File.ReadAllLines(log).Length == 2);
                // Both designs must have been opened; the lines are compared without regard to
                // order.
                Assert.Equal(files.OrderBy(f => f), File.ReadAllLines(log).OrderBy(f => f));

                // TargetThumbnails gives the checked thumbnails, whose files are then copied.
                form.CopyTo(((IEnumerable<IThumbnail>)TestEnvironment.Call(form, "TargetThumbnails")).Select(t => t.Filename), target);
                Assert.True(File.Exists(Path.Combine(target, "a.hqf")) && File.Exists(Path.Combine(target, "b.pes")));

                TestEnvironment.Call(form, "MiRegenerate_Click", null, EventArgs.Empty);
                // Regenerating replaces every shown thumbnail with a new object, so none of the
                // old ones is still listed; the wait then lets the new ones load.
                Assert.Empty(Shown().Intersect(before));
                WaitForThumbnails();
            }
            finally
            {
                Settings.Instance.Basics.PSPExePath = premium;
            }
        }

        /// <summary>
        /// Regenerating a thumbnail while another still waits (its file held open elsewhere) leaves
        /// that one loading too.
        /// </summary>
        [Fact]
        public void RegenerateLeavesTheOthersLoading()
        {
            string folder = TestEnvironment.NewFolder();
            string[] files = { Designs.Write(folder, "a", ".hqf"), Designs.Write(folder, "b", ".hqf") };
            Open(folder);
            // b is held open with no sharing, so its thumbnail cannot load while this stream is
            // open.
            using (new FileStream(files[1], FileMode.Open, FileAccess.Read, FileShare.None))
            {
                // b is regenerated first and a second; regenerating a must not drop b's pending
                // load.
                foreach (string file in new[] { files[1], files[0] })
                {
                    TestEnvironment.Call(form, "ThumbnailList_ThumbnailClicked", List, new ThumbnailClickedEvertArgs(Shown().Single(t => t.Filename == file), MouseButtons.Right, Point.Empty));
                    TestEnvironment.Field<ContextMenuStrip>(form, "cmsThumbnail").Close();
                    TestEnvironment.Call(form, "MiRegenerate_Click", null, EventArgs.Empty);
                }
                Assert.Equal(ThumbnailState.Scheduled, Shown().Single(t => t.Filename == files[1]).State);
            }
            // Once b is released, the wait expects its thumbnail to leave Scheduled.
            WaitForThumbnails();
        }

        /// <summary>
        /// Backup, sync to and sync from, on the root of a drive this machine can write.
        /// </summary>
        [Fact]
        public void SynchronizesWithADrive()
        {
            string folder = TestEnvironment.NewFolder();
            string rose = Unique("rose");
            string a = Designs.Write(folder, "a", ".hqf");
            Open(folder);
            Tag(a, rose);
            // The drive that holds the temporary folder must be ready, or First throws.
            DriveInfo drive = DriveInfo.GetDrives().First(d => d.IsReady && d.Name == Path.GetPathRoot(folder));
            // Both files go to the drive root, the backup named with today's date, and both are
            // deleted in finally.
            string syncFile = drive.Name + "qpi_sync.qpi.json";
            string backupFile = drive.Name + "qpi_backup_" + DateTime.Now.ToString("yyyy-MM-dd") + ".qpi.json";
            try
            {
                SyncDriveInfo sync = new SyncDriveInfo(drive, 0);
                sync.CreateBackup(form);
                Assert.Contains(rose, File.ReadAllText(backupFile));
                sync.SyncTo(form);
                Assert.NotNull(sync.SyncDate);

                // The tag is cleared, and syncing from the drive then brings rose back from the
                // synced file.
                Tag(a, "");
                sync.SyncFrom(form, form);
                Assert.Equal(new[] { rose }, Item(a).Keywords);
                Assert.Contains(rose, Keywords());

                // Help leaves the window open.
                using (SyncForm window = new SyncForm(form))
                {
                    window.Show(form);
                    TestEnvironment.Answer("OK", () => TestEnvironment.Field<Button>(window, "btnHelp").PerformClick());
                    // A DialogResult of None means the help button left the window open.
                    Assert.Equal(DialogResult.None, window.DialogResult);
                }
            }
            finally
            {
                File.Delete(syncFile);
                File.Delete(backupFile);
            }
        }
    }
}
