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
    public class MainFormTests : IDisposable
    {
        private MainForm form;

        public void Dispose()
        {
            form?.Close();
            form?.Dispose();
        }

        /// <summary>
        /// The main window on the folders, as the program starts it, with its thumbnails loaded.
        /// </summary>
        private MainForm Open(params string[] folders)
        {
            TestEnvironment.UseWindowsFormsContext();
            Settings.Instance.SearchDirectories = folders.ToList();
            Settings.Instance.LastSelectedDir = folders[0];
            form = new MainForm();
            form.Show();
            WaitForThumbnails();
            return form;
        }

        private void WaitForThumbnails()
        {
            TestEnvironment.WaitFor(() => Shown().All(t => t.State != ThumbnailState.Scheduled));
        }

        private ThumbnailList List => TestEnvironment.Field<ThumbnailList>(form, "thumbnailList");

        private TreeView Tree => TestEnvironment.Field<TreeView>(form, "tvFolders");

        private List<IThumbnail> Shown()
        {
            var wrappers = (IEnumerable)typeof(ThumbnailList).GetField("thumbnails", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(List);
            return wrappers.Cast<object>().Select(w => (IThumbnail)w.GetType().GetProperty("Thumbnail").GetValue(w)).ToList();
        }

        private IEnumerable<string> ShownNames() => Shown().Select(t => t.Name).OrderBy(n => n);

        private TreeNode Node(string text) => Tree.Nodes.Cast<TreeNode>().Single(n => n.Text == text);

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

            TreeNode root = Tree.Nodes[0];
            Assert.Equal(folder, ((FolderFilesSource)root.Tag).Path);
            Assert.Equal(new[] { "Keywords", "Favorites", "Duplicates" }, Tree.Nodes.Cast<TreeNode>().Skip(1).Select(n => n.Text));
            Assert.Equal(new[] { "corner", "flower", "peak" }, ShownNames());
            Assert.All(Shown(), t => Assert.Equal(ThumbnailState.Loaded, t.State));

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
            TestEnvironment.Call(form, "ThumbnailList_ThumbnailClicked", List, click);
            TestEnvironment.Call(form, "ThumbnailList_ThumbnailClicked", List, click);
            PreviewForm preview = Application.OpenForms.OfType<PreviewForm>().Single();
            Assert.Equal(peak, preview.FileName);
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
            form.CopyTo(new[] { peak }, target);
            Assert.Equal(File.ReadAllBytes(peak), File.ReadAllBytes(Path.Combine(target, "peak.hqf")));

            StorageItem item = Shown().Single().Item;
            using (NotesForm notes = new NotesForm(item, peak))
            {
                TestEnvironment.Field<TextBox>(notes, "tbNotes").Text = "a tiny butterfly";
                TestEnvironment.Answer("OK", () => notes.ShowDialog(form));
            }
            Assert.Equal("a tiny butterfly", item.Notes);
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
            TreeNode node = indexer.ScanDirectory(folder);
            FolderFilesSource source = (FolderFilesSource)node.Tag;

            Assert.Equal(new[] { peak }, source.GetFilenames());
            File.Delete(peak);
            source.UpdateEmpty(false);
            Assert.True(source.IsEmpty);
            Assert.Equal(SystemColors.GrayText, node.ForeColor);

            string keyword = "kw" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string corner = Path.Combine(folder, "sub", "corner.dst");
            Storage.Instance.FindItem(corner).KeywordsString = keyword;
            Assert.Equal(new[] { corner }, new KeywordFilesSource(keyword, null).GetFilenames());
        }
    }
}
