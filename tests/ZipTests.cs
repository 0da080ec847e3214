/*
 * Checks how zip archives are indexed, shown and extracted. MakeArchive writes a small archive to
 * a new folder, with designs at several folder depths, one design in two formats and a text file
 * that is not a design. The tests then read it through ZipIndexer, ZipViewerForm and
 * ZipExtractJob. The cancel test builds its archive in memory instead, on a GatedStream, so that
 * it can hold the job in its first entry while the Cancel button is clicked.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BravoRa.BatchJobs;
using BravoRa.Tagging;
using BravoRa.Thumbnails;
using BravoRa.UI;
using Xunit;

namespace BravoRa.Tests
{
    public class ZipTests
    {
        /// <summary>
        /// An archive of designs in nested folders, with one design in two formats.
        /// </summary>
        private static string MakeArchive()
        {
            string path = Path.Combine(TestEnvironment.NewFolder(), "roses.zip");
            // Disposing the archive also closes its file stream, which finishes the zip on disk
            // before the path is returned.
            using (ZipArchive archive = ZipFile(path))
            {
                Add(archive, "peak.hqf", Designs.Build(".hqf"));
                Add(archive, "spring/loop.qli", Designs.Build(".qli"));
                Add(archive, "spring/deep/corner.hqf", Designs.Build(".hqf"));
                Add(archive, "spring/deep/corner.pes", Designs.Build(".pes"));
                Add(archive, "spring/deep/notes.txt", Designs.Ascii("not a design"));
            }
            return path;
        }

        private static ZipArchive ZipFile(string path) => new ZipArchive(new FileStream(path, FileMode.Create), ZipArchiveMode.Create);

        private static void Add(ZipArchive archive, string name, byte[] content)
        {
            using (Stream stream = archive.CreateEntry(name).Open())
                stream.Write(content, 0, content.Length);
        }

        [Fact]
        public void ArchiveFoldersComeOutNested()
        {
            // Only the archive path is used here; the two numbers are passed as they stand.
            using (ZipIndexer indexer = new ZipIndexer(MakeArchive(), 0, 1))
            {
                indexer.RunIndex();
                // peak.hqf sits at the root as a file, so the root's only child node is the spring
                // folder.
                TreeNode spring = indexer.Root.Node.Nodes.Cast<TreeNode>().Single();
                Assert.Equal("spring", spring.Text);
                ZipFolder deep = (ZipFolder)spring.Nodes.Cast<TreeNode>().Single().Tag;
                Assert.Equal("deep", deep.Node.Text);
                // notes.txt is not listed, so only design entries are kept in a folder's files.
                Assert.Equal(new[] { "corner.hqf", "corner.pes" }, deep.Files.Select(f => f.Name));
                // Full names keep their archive paths, in the order the entries were added, across
                // every folder.
                Assert.Equal(new[] { "peak.hqf", "spring/loop.qli", "spring/deep/corner.hqf", "spring/deep/corner.pes" },
                    indexer.Root.EnumerateFiles().Select(f => f.FullName));
            }
        }

        /// <summary>
        /// The viewer shows the archive's tree with the root selected; the merged list keeps the
        /// design in the first format of the settings; Extract writes the shown entries into a
        /// folder named after the archive, or "name (2)" when that one exists.
        /// </summary>
        [Fact]
        public void ViewerShowsTheTreeMergesByPriorityAndExtracts()
        {
            TestEnvironment.UseWindowsFormsContext();
            // Puts .pes first in the format order, so it wins over .hqf when the two corner files
            // are merged.
            Settings.Instance.OpenableFormats = new[] { ".pes" }.Concat(Designs.Extensions.Except(new[] { ".pes" })).ToList();
            Settings.Instance.ZipMergeFiles = true;
            Settings.Instance.IncludeZipName = true;
            try
            {
                using (ZipViewerForm viewer = new ZipViewerForm(MakeArchive()))
                {
                    viewer.Show();
                    TreeView tree = TestEnvironment.Field<TreeView>(viewer, "tvDirectories");
                    // The tree is filled after the form is shown, so this pumps messages until a
                    // node is selected.
                    TestEnvironment.WaitFor(() => tree.SelectedNode != null);
                    Assert.Equal("roses.zip", tree.SelectedNode.Text);
                    // At the root only peak.hqf is shown; the designs in subfolders are not
                    // included.
                    Assert.Equal(new[] { "peak.hqf" }, viewer.SelectedFolder.FilesMerged.Select(f => f.Name));

                    tree.SelectedNode = tree.SelectedNode.Nodes[0].Nodes[0];
                    // Selecting spring/deep merges corner.hqf and corner.pes into one entry, and
                    // the .pes version is kept.
                    Assert.Equal(new[] { "corner.pes" }, viewer.SelectedFolder.FilesMerged.Select(f => f.Name));
                    TestEnvironment.Field<CheckBox>(viewer, "cbMergeFiles").Checked = false;
                    // The checkbox writes straight into the settings, so turning merging off here
                    // also turns it off for the rest of the test.
                    Assert.False(Settings.Instance.ZipMergeFiles);

                    string target = TestEnvironment.NewFolder();
                    Directory.CreateDirectory(Path.Combine(target, "roses"));
                    viewer.ExtractPath = target;
                    // The archive is named roses and target/roses already exists, so the extract
                    // path moves on to "roses (2)".
                    Assert.Equal(Path.Combine(target, "roses (2)"), viewer.ExtractPath);
                    TestEnvironment.Field<Button>(viewer, "btnExtract").PerformClick();
                    // With merging off, both corner files are shown, and both are extracted.
                    Assert.Equal(new[] { "corner.hqf", "corner.pes" }, Directory.GetFiles(viewer.ExtractPath).Select(Path.GetFileName).OrderBy(n => n));
                    viewer.Close();
                }
            }
            finally
            {
                Settings.Instance.OpenableFormats = Designs.Extensions.ToList();
                Settings.Instance.ZipMergeFiles = true;
            }
        }

        /// <summary>
        /// Cancel in the progress dialog stops the job after its current entry.
        /// </summary>
        [Fact]
        public void ExtractionStopsWhenCancelled()
        {
            TestEnvironment.UseWindowsFormsContext();
            GatedStream buffer = new GatedStream();
            // leaveOpen keeps the buffer usable after this writer is disposed, so it can be read
            // back below.
            using (ZipArchive archive = new ZipArchive(buffer, ZipArchiveMode.Create, true))
            {
                for (int i = 0; i < 10; i++)
                    Add(archive, "design" + i + ".hqf", Designs.Build(".hqf"));
            }
            buffer.Position = 0;
            string target = Path.Combine(TestEnvironment.NewFolder(), "out");
            using (Form owner = new Form())
            using (ZipArchive archive = new ZipArchive(buffer, ZipArchiveMode.Read))
            {
                owner.Show();
                ZipExtractJob job = new ZipExtractJob(archive.Entries, target);
                // Closes the gate only now, after the reading archive has read its entry list, so
                // it is the job's reads that block.
                buffer.Gate.Reset();
                // The timer clicks Cancel in the modal progress dialog and then opens the gate, so
                // the blocked first entry finishes before the job sees the cancel.
                TestEnvironment.Answer("Cancel", () => ProgressDialogJobHandler.RunJob(owner, job), () => buffer.Gate.Set());
            }
            // Only the first of the ten entries reaches the folder.
            Assert.Equal(new[] { "design0.hqf" }, Directory.GetFiles(target).Select(Path.GetFileName));
        }

        /// <summary>
        /// Reads only while its gate is open, so that the job is in its first entry when Cancel is
        /// clicked.
        /// </summary>
        private class GatedStream : MemoryStream
        {
            /// <summary>
            /// Starts open, so that writing the archive and opening it for reading are not blocked.
            /// </summary>
            public readonly ManualResetEventSlim Gate = new ManualResetEventSlim(true);

            public override int Read(byte[] buffer, int offset, int count)
            {
                Gate.Wait();
                return base.Read(buffer, offset, count);
            }
        }
    }
}
