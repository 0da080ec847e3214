using BravoRa.Properties;
using BravoRa.Tagging;
using BravoRa.Thumbnails;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace BravoRa.FilesSources {
    /// <summary>
    /// An indexed folder: its own openable designs, without those of its subfolders.
    /// </summary>
    class FolderFilesSource : IFilesSource {
        private readonly FileIndexer indexer;

        public FolderFilesSource(string path, FileIndexer indexer) {
            this.Path = path;
            this.indexer = indexer;
            this.IsLink = (File.GetAttributes(path) & FileAttributes.ReparsePoint) != 0;
        }

        public string Path { get; private set; }

        public bool IsLink { get; }

        public bool IsEmpty { get; private set; }

        public string EmptyDescription {
            get {
                return string.Format(Resources.FileSourceNoContent, Path);
            }
        }

        public IEnumerable<string> GetFilenames() {
            return ThumbnailController.GetFilenames(Path);
        }

        public void OnRenameAbsolute(string newPath) {
            Path = newPath;
        }

        /// <summary>
        /// Called after a design was added (true) or removed (false) here; after a removal the
        /// folder is looked at again. The folder's node is greyed while it holds no designs.
        /// </summary>
        public void UpdateEmpty(bool added) {
            IsEmpty = !added && !GetFilenames().Any();
            TreeNode node = indexer.GetNodeByPath(Path);
            if (node != null) {
                node.ForeColor = IsEmpty ? SystemColors.GrayText : Color.Empty;
            }
        }
    }
}
