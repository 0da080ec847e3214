/*
 * Opens a zip file read-only and builds a tree of ZipFolder nodes that mirrors the folders holding
 * openable, non-empty entries. The constructor only creates the root; RunIndex must run to fill
 * and sort the tree. Dispose closes the archive and the file stream it owns. Each ZipFolder keeps
 * the entries placed directly in it plus a merged list with one entry per base name.
 */
using BravoRa.Formats;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Windows.Forms;

namespace BravoRa.Tagging {
    class ZipIndexer : IDisposable {
        private readonly ZipArchive archive;
        private readonly string path;
        private readonly int folderIconIndex;
        private readonly ZipFolder root;
        private readonly Dictionary<string, ZipFolder> folders = new Dictionary<string, ZipFolder>();

        public ZipIndexer(string path, int folderIconIndex, int rootIconIndex) {
            this.path = path;
            this.folderIconIndex = folderIconIndex;

            FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read);
            try {
                // With leaveOpen false, the archive owns the stream once construction succeeds.
                this.archive = new ZipArchive(stream, ZipArchiveMode.Read, false, Encoding.UTF8);
            } catch {
                // Not an archive: nothing owns the stream yet.
                stream.Dispose();
                throw;
            }
            this.root = new ZipFolder(path);
            this.root.Node.ImageIndex = this.root.Node.SelectedImageIndex = rootIconIndex;
        }

        public void RunIndex() {
            foreach(ZipArchiveEntry entry in archive.Entries) {
                // Zero-length entries are skipped, which includes folder entries.
                if (entry.Length == 0 || !FormatSelector.IsOpenable(entry.FullName))
                    continue;

                BuildFolder(
                    System.IO.Path.GetDirectoryName(entry.FullName)
                ).Files.Add(entry);
            }

            // Sorting runs after every entry is placed, so each merged list sees the folder's
            // complete file set.
            foreach(ZipFolder folder in folders.Values) {
                folder.Sort();
            }
            root.Sort();
        }

        /// <summary>
        /// Path is an entry's directory as given by Path.GetDirectoryName, with the platform's
        /// separators. An empty path means the archive root.
        /// </summary>
        private ZipFolder BuildFolder(string path) {
            // Ancestors are created on demand. Example: "a\b\c" creates itself, then "a\b", then
            // "a", which attaches to the root because it has no separator. The cache stops any
            // folder from being built twice.
            if(path == "") {
                return root;
            }

            ZipFolder folder;
            if(folders.TryGetValue(path, out folder)) {
                return folder;
            }

            folder = new ZipFolder(path);
            folders.Add(path, folder);
            folder.Node.ImageIndex = folder.Node.SelectedImageIndex = folderIconIndex;

            ZipFolder parent;
            int index = path.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
            if(index == -1) {
                parent = root;
            } else {
                parent = BuildFolder(
                    path.Substring(0, index)
                );
            }

            parent.Node.Nodes.Add(folder.Node);
            return folder;
        }

        public ZipFolder Root {
            get {
                return root;
            }
        }

        public string Path {
            get {
                return path;
            }
        }

        public void Dispose() {
            archive.Dispose();
        }
    }

    /// <summary>
    /// One archive folder. Files holds the entries directly inside it; FilesMerged holds one chosen
    /// entry per base name.
    /// </summary>
    class ZipFolder {
        private readonly List<ZipArchiveEntry> files = new List<ZipArchiveEntry>();
        private readonly List<ZipArchiveEntry> filesMerged = new List<ZipArchiveEntry>();

        public ZipFolder(string path) {
            this.Path = path;
            this.Node = new TreeNode(System.IO.Path.GetFileName(path));
            this.Node.Tag = this;
        }

        public TreeNode Node { get; }
        public string Path { get; }
        public List<ZipArchiveEntry> Files { get { return files; } }
        public List<ZipArchiveEntry> FilesMerged { get { return filesMerged; } }

        public string EmptyDescription {
            get {
                return string.Format(Properties.Resources.FileSourceNoContent, Path);
            }
        }

        /// <summary>
        /// Lazy and depth-first: the folder's own entries come first, then each child folder in
        /// node order. Every child node must carry a ZipFolder tag.
        /// </summary>
        public IEnumerable<ZipArchiveEntry> EnumerateFiles() {
            foreach(ZipArchiveEntry file in files) {
                yield return file;
            }

            foreach(TreeNode node in Node.Nodes) {
                ZipFolder folder = (ZipFolder) node.Tag;
                foreach(ZipArchiveEntry file in folder.EnumerateFiles()) {
                    yield return file;
                }
            }
        }

        /// <summary>
        /// For each base name, the merged list takes the first extension in OpenableFormats order
        /// that exists in this folder. Example: with "x.png" and "x.svg" present and ".svg" listed
        /// first, only x.svg is kept. Matching is case-sensitive, and Add throws when two entries
        /// here share a name.
        /// </summary>
        public void Sort() {
            HashSet<string> baseNames = new HashSet<string>();
            Dictionary<string, ZipArchiveEntry> index = new Dictionary<string, ZipArchiveEntry>();
            foreach(ZipArchiveEntry file in files) {
                baseNames.Add(System.IO.Path.GetFileNameWithoutExtension(file.Name));
                index.Add(file.Name, file);
            }

            foreach(string baseName in baseNames) {
                foreach(string ext in Settings.Instance.OpenableFormats) {
                    string name = baseName + ext;

                    ZipArchiveEntry file;
                    if (index.TryGetValue(name, out file)) {
                        filesMerged.Add(file);
                        break;
                    }
                }
            }
            
            files.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.InvariantCultureIgnoreCase));
            filesMerged.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
