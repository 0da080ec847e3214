/*
 * Builds a WinForms tree of scanned folders and registers every openable file it finds with
 * HashStorage and Storage. Each folder node is keyed by its lowercased path in treeNodes and
 * tagged with a FolderFilesSource. Errors on single files or folders are collected rather than
 * thrown, so one bad entry does not stop a scan. After ScanDirectory has built the tree,
 * OnFileSystemEvent keeps the tree, the hash cache and the tagged items in step with watcher
 * events. Cleanup detaches the tree so that a later scan starts empty.
 */
using BravoRa.Formats;
using BravoRa.FilesSources;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using BravoRa.Thumbnails;

namespace BravoRa.Tagging {
    class FileIndexer {
        /// <summary>
        /// Matches file names that begin with "._" followed by at least one more character, such as
        /// "._a.png". Matching files are deleted during a scan when DeleteTrash is on.
        /// </summary>
        private static readonly Regex DELETE_REGEX = new Regex("^\\._.+$", RegexOptions.Compiled | RegexOptions.ECMAScript);

        private readonly int folderIcon;
        private readonly int symlinkIcon;
        
        /// <summary>
        /// Keys are lowercased full paths, so every lookup ignores case. The map holds every folder
        /// node, not just the roots.
        /// </summary>
        private readonly Dictionary<string, TreeNode> treeNodes = new Dictionary<string, TreeNode>();
        private readonly List<TreeNode> rootNodes = new List<TreeNode>();
        private readonly List<IndexerError> errors = new List<IndexerError>();
        /// <summary>
        /// Holds the paths given to the public ScanDirectory plus reparse-point folders met while
        /// scanning. Only ResetIndex clears it; Cleanup leaves it as it is.
        /// </summary>
        private readonly HashSet<string> indexes = new HashSet<string>();

        public FileIndexer(int folderIcon, int symlinkIcon) {
            this.folderIcon = folderIcon;
            this.symlinkIcon = symlinkIcon;
        }
        
        /// <summary>
        /// Returns the cached node when the path is already known in any letter case, so a folder
        /// never gets two nodes. Root nodes show a shortened path; other nodes show only the folder
        /// name.
        /// </summary>
        private TreeNode CreateDirectoryNode(string path, bool isRoot) {
            string lcPath = path.ToLower();
            if (treeNodes.TryGetValue(lcPath, out TreeNode node)) {
                return node;
            }

            node = new TreeNode(isRoot ? Helpers.ShortenPath(path, 48) : System.IO.Path.GetFileName(path));
            node.ToolTipText = "Location: " + path;

            FolderFilesSource source = new FolderFilesSource(path, this);
            node.ImageIndex = node.SelectedImageIndex = source.IsLink ? symlinkIcon : folderIcon;
            node.Tag = source;

            treeNodes.Add(lcPath, node);
            if (isRoot) {
                rootNodes.Add(node);
            }
            return node;
        }

        /// <summary>
        /// Returns null for the cache folder and for hidden folders. Otherwise it returns a node
        /// even for a folder with no openable files. Exceptions from reading the folder's own
        /// attributes or file list reach the caller, which records a failing subfolder as an error.
        /// </summary>
        private TreeNode ScanDirectory(string path, bool isRoot) {
            TreeNode node = null;

            // Clean up project cache
            if (Path.GetFileName(path) == Settings.Instance.Basics.CacheDir) {
                foreach (string cachedFile in Directory.EnumerateFiles(path)) {
                    if (!ThumbnailController.IsValidCacheFile(cachedFile)) {
                        File.Delete(cachedFile);
                    }
                }
                return null;
            }

            // Get attributes
            FileAttributes attributes = File.GetAttributes(path);
            if ((attributes & FileAttributes.Hidden) != 0) {
                return null;
            }
            if ((attributes & FileAttributes.ReparsePoint) != 0) {
                // A link or junction is noted in its non-UNC form, and the scan still descends
                // into it.
                indexes.Add(ShellHelpers.FromUnc(path));
            }
            
            // Enumarate files
            foreach (string rawFilename in Directory.EnumerateFiles(path)) {
                // The UNC form is used for deleting and for reading attributes. The raw name goes
                // to HashStorage and into error records.
                string filename = ShellHelpers.ToUnc(rawFilename);
                try {
                    if (Settings.Instance.DeleteTrash && DELETE_REGEX.IsMatch(Path.GetFileName(filename))) {
                        File.Delete(filename);
                        continue;
                    }

                    // Skip hidden files
                    if ((File.GetAttributes(filename) & FileAttributes.Hidden) != 0) {
                        continue;
                    }

                    if (FormatSelector.IsOpenable(filename)) {
                        if (node == null) {
                            node = CreateDirectoryNode(path, isRoot);
                        }
                        // A file that cannot be hashed is turned into an exception, so the catch
                        // below records it as an error.
                        FileHash hash = HashStorage.Instance.OnFileIndexed(rawFilename) ?? throw new InvalidOperationException("No hash generated");
                        Storage.Instance.OnFileIndexed(hash);
                    }
                } catch (Exception exception) {
                    errors.Add(new IndexerError(rawFilename, exception.Message));
                }
            }

            if (node == null) {
                node = CreateDirectoryNode(path, isRoot);
            }

            // Enumerate subdirectories
            try {
                foreach (string directory in Directory.EnumerateDirectories(path)) {
                    // A subfolder that cannot be read is listed as failed, and its siblings are
                    // still scanned.
                    TreeNode subnode;
                    try {
                        subnode = ScanDirectory(directory, false);
                    } catch (Exception exception) {
                        errors.Add(new IndexerError(directory, exception.Message));
                        continue;
                    }
                    // A subnode that already has a parent is not added again, because adding a
                    // node that already belongs to a tree throws.
                    if (subnode != null && subnode.Parent == null) {
                        if (node == null) {
                            node = CreateDirectoryNode(path, isRoot);
                        }
                        node.Nodes.Add(subnode);
                    }
                }
            } catch (Exception exception) {
                errors.Add(new IndexerError(path, exception.Message));
            }

            return node;
        }

        /// <summary>
        /// Returns null when the folder does not exist; otherwise it returns the root node of the
        /// new subtree.
        /// </summary>
        public TreeNode ScanDirectory(string path) {
            if (!Directory.Exists(path)) {
                return null;
            }

            indexes.Add(path);
            return ScanDirectory(path, true);
        }

        public void ResetIndex() {
            indexes.Clear();
        }

        /// <summary>
        /// Also serves Changed events. HashStorage reuses an entry whose write time is unchanged,
        /// so a file is only rehashed when its content may have changed. Returns the folder to
        /// refresh, or null when the file is not openable, cannot be hashed, or the folder has no
        /// node.
        /// </summary>
        private string OnFileCreated(string path) {
            if (!FormatSelector.IsOpenable(path)) {
                return null;
            }

            FileHash hash = HashStorage.Instance.OnFileIndexed(path);
            if (hash == null) {
                return null;
            }

            Storage.Instance.OnFileIndexed(hash);

            string basePath = Path.GetDirectoryName(path);
            GetFilesSourceByPath(basePath)?.UpdateEmpty(true);
            return basePath;
        }

        /// <summary>
        /// Only the hash cache is updated. Returns the target's folder when that folder is in the
        /// tree.
        /// </summary>
        private string OnFileRenamed(string source, string target) {
            HashStorage.Instance.OnFileRenamed(source, target);

            string basePath = Path.GetDirectoryName(target);
            FolderFilesSource targetSource = GetFilesSourceByPath(basePath);
            if (targetSource == null) {
                return null;
            }
            targetSource.UpdateEmpty(true);
            return basePath;
        }

        /// <summary>
        /// Returns null for files the hash cache never held. Otherwise the file is also removed
        /// from the tagged item that shares its hash.
        /// </summary>
        private string OnFileDeleted(string path) {
            FileHash hash = HashStorage.Instance.OnFileRemoved(path);
            if (hash == null) {
                return null;
            }

            StorageItem item = Storage.Instance.FindItemByHash(hash.Hash);
            if (item != null) {
                item.Files.Remove(hash);
            }
            
            string basePath = Path.GetDirectoryName(path);
            FolderFilesSource source = GetFilesSourceByPath(basePath);
            if (source == null) {
                return null;
            }
            source.UpdateEmpty(false);
            return basePath;
        }

        /// <summary>
        /// Only acts when the parent folder is in the tree. The new subtree is inserted in sorted
        /// position, and the method always returns null.
        /// </summary>
        private string OnDirectoryCreated(string path) {
            TreeNode node = GetNodeByPath(Path.GetDirectoryName(path));
            if (node == null) {
                return null;
            }

            TreeNode subnode = ScanDirectory(path, false);
            if (subnode == null || subnode.Parent != null) {
                return null;
            }

            Helpers.InsertSorted(node, subnode);
            return null;
        }

        /// <summary>
        /// First the renamed node is re-keyed and moved under its new parent when that parent is
        /// tracked. Then the cached file paths are moved, and the descendants are re-keyed last.
        /// </summary>
        private string OnDirectoryRenamed(string source, string target) {
            TreeNode node = GetNodeByPath(source);
            if (node == null) {
                return null;
            }
            
            FolderFilesSource folder = node.Tag as FolderFilesSource;
            if (folder == null) {
                return null;
            }
            
            folder.OnRenameAbsolute(target);
            node.Text = Path.GetFileName(target);
            node.ToolTipText = "Location: " + target;
            treeNodes.Remove(source.ToLower());
            treeNodes.Add(target.ToLower(), node);

            TreeNode parent = GetNodeByPath(Path.GetDirectoryName(target));
            if (parent != null) {
                node.Remove();
                Helpers.InsertSorted(parent, node);
            }

            // The list is a copy taken first, because renaming changes the dictionary that the
            // lazy query reads.
            foreach (string filename in new List<string>(HashStorage.Instance.EnumerateFiles(source))) {
                // Example: source "C:\a", target "C:\b", cached "c:\a\x.png" becomes "C:\b\x.png".
                string newFilename = target + filename.Substring(source.Length);
                HashStorage.Instance.OnFileRenamed(filename, newFilename);
            }

            RenameNodes(node.Nodes, source, target);
            
            return target;
        }

        /// <summary>
        /// Passes each child's old path down, so grandchildren are re-based against their own
        /// parent's paths. Each node is re-keyed under its new path.
        /// </summary>
        private void RenameNodes(TreeNodeCollection nodes, string src, string target) {
            foreach (TreeNode subnode in nodes) {
                // The direct cast expects every child node to carry a FolderFilesSource, as
                // CreateDirectoryNode sets.
                FolderFilesSource folder = (FolderFilesSource) subnode.Tag;
                string oldPath = folder.Path;
                // Example: src "C:\a", target "C:\b", oldPath "C:\a\sub" gives "C:\b\sub". That
                // pair is then passed down to the next level.
                string newPath = target + oldPath.Substring(src.Length);
                subnode.ToolTipText = "Location: " + newPath;
                folder.OnRenameAbsolute(newPath);
                treeNodes.Remove(oldPath.ToLower());
                treeNodes.Add(newPath.ToLower(), subnode);

                RenameNodes(subnode.Nodes, oldPath, newPath);
            }
        }

        /// <summary>
        /// Removes the node from the view and drops its key and every descendant's key from the
        /// map. Always returns null.
        /// </summary>
        private string OnDirectoryDeleted(TreeNode node, string path) {
            node.Remove();
            treeNodes.Remove(path.ToLower());

            foreach (TreeNode subnode in Helpers.EnumerateAllChildren(node)) {
                FolderFilesSource source = subnode.Tag as FolderFilesSource;
                if (source != null) {
                    treeNodes.Remove(source.Path.ToLower());
                }
            }

            return null;
        }
        
        /// <summary>
        /// Returns the folder whose file list changed, or null when no refresh is needed.
        /// </summary>
        public string OnFileSystemEvent(WatcherChangeTypes change, string source, string target) {
            switch (change) {
                case WatcherChangeTypes.Created:
                    return IsDirectory(source) ? OnDirectoryCreated(source) : OnFileCreated(source);
                case WatcherChangeTypes.Changed:
                    return IsDirectory(source) ? null : OnFileCreated(source);
                case WatcherChangeTypes.Renamed:
                    // The target is checked because the source path no longer exists after a
                    // rename.
                    return IsDirectory(target) ? OnDirectoryRenamed(source, target) : OnFileRenamed(source, target);
                // A deleted path cannot be checked on disk, so a tracked tree node is what marks
                // it as a folder; any other path is handled as a file.
                case WatcherChangeTypes.Deleted: {
                    TreeNode node = GetNodeByPath(source);
                    return node == null ? OnFileDeleted(source) : OnDirectoryDeleted(node, source);
                }
            }

            return null;
        }

        public event Action<bool> FileSystemEventsEnable;
        /// <summary>
        /// Write-only: setting the property raises FileSystemEventsEnable with the new value.
        /// </summary>
        public bool FileSystemEventsEnabled {
            set {
                FileSystemEventsEnable?.Invoke(value);
            }
        }

        /// <summary>
        /// Returns false for a path that exists as a file or does not exist at all.
        /// </summary>
        private static bool IsDirectory(string path) {
            path = ShellHelpers.ToUnc(path);
            return !File.Exists(path) && Directory.Exists(path);
        }

        /// <summary>
        /// Clears errors, the path map and the root nodes, and asks Storage to clean up file
        /// references. Indexes are left untouched.
        /// </summary>
        public void Cleanup() {
            errors.Clear();
           
            Storage.Instance.CleanupFileReferences();

            treeNodes.Clear();
            foreach (TreeNode node in rootNodes) {
                node.Remove();
            }
            rootNodes.Clear();
        }

        public List<IndexerError> Errors {
            get {
                return errors;
            }
        }

        public HashSet<string> Indexes {
            get {
                return indexes;
            }
        }

        /// <summary>
        /// Returns null for a null path or an unknown path; the lookup ignores case.
        /// </summary>
        public TreeNode GetNodeByPath(string path) {
            if (path == null) {
                return null;
            }
            if (!treeNodes.TryGetValue(path.ToLower(), out TreeNode node)) {
                return null;
            }
            return node;
        }

        public FolderFilesSource GetFilesSourceByPath(string path) {
            return GetNodeByPath(path)?.Tag as FolderFilesSource;
        }

        /// <summary>
        /// Lazy: the caller's dictionary is filled only as the result is enumerated. Reusing a
        /// dictionary that already holds these paths throws on Add.
        /// </summary>
        public IEnumerable<TreeNode> BuildMirror(int imageIndex, Dictionary<string, TreeNode> nodes) {
            foreach (TreeNode node in rootNodes) {
                yield return BuildMirror(node, imageIndex, nodes);
            }
        }

        /// <summary>
        /// Each copy gets the given icon and stores its path string as Tag, not a files source.
        /// Every source node's Tag must implement IFilesSource.
        /// </summary>
        private static TreeNode BuildMirror(TreeNode source, int imageIndex, Dictionary<string, TreeNode> nodes) {
            TreeNode node = new TreeNode(source.Text);
            node.ToolTipText = source.ToolTipText;
            node.ImageIndex = node.SelectedImageIndex = imageIndex;

            string path = ((IFilesSource) source.Tag).Path;
            nodes.Add(path.ToLower(), node);
            node.Tag = path;

            foreach(TreeNode subnode in source.Nodes) {
                node.Nodes.Add(BuildMirror(subnode, imageIndex, nodes));
            }
            return node;
        }

        /// <summary>
        /// One failed file or folder, with the message of the exception that stopped it.
        /// </summary>
        public class IndexerError {
            public string Path { get; }
            public string Message { get; }

            public IndexerError(string path, string message) {
                this.Path = path;
                this.Message = message;
            }
        }
    }
}
