/*
 * Fills a tree node with one child per distinct keyword from Storage, sorted by text and tagged
 * with a KeywordFilesSource. A dictionary from keyword to node is kept in step with renames and
 * deletions, which are also passed to Storage. The class is its own comparer for sorting the
 * nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BravoRa.FilesSources;

namespace BravoRa.Tagging {
    class KeywordsIndexer : IComparer<TreeNode> {
        private readonly int iconIndex;
        private readonly TreeNode rootNode;
        private readonly Dictionary<string, TreeNode> nodes = new Dictionary<string, TreeNode>();

        public KeywordsIndexer(int iconIndex, TreeNode rootNode) {
            this.iconIndex = iconIndex;
            this.rootNode = rootNode;
        }

        /// <summary>
        /// Rebuilds every child from scratch. The root node must already belong to a TreeView,
        /// whose painting is paused until the rebuild ends.
        /// </summary>
        public void Refresh() {
            HashSet<string> keywords = new HashSet<string>(Storage.Instance.EnumerateKeywords(true));

            rootNode.TreeView.BeginUpdate();
            rootNode.Nodes.Clear();
            nodes.Clear();

            foreach(string keyword in keywords) {
                TreeNode node = CreateKeywordNode(keyword);
                nodes.Add(keyword, node);
            }

            List<TreeNode> nodeList = new List<TreeNode>(from p in nodes select p.Value);
            nodeList.Sort(this);
            foreach (TreeNode node in nodeList) {
                rootNode.Nodes.Add(node);
            }
            rootNode.TreeView.EndUpdate();
        }

        /// <summary>
        /// Both names are lowercased before use. Storage is renamed first, so an unknown keyword
        /// throws at the dictionary lookup only after the store has already changed.
        /// </summary>
        public void RenameKeyword(string keyword, string dest) {
            keyword = keyword.ToLower();
            dest = dest.ToLower();

            Storage.Instance.RenameKeyword(keyword, dest);
            if(nodes.TryGetValue(dest, out TreeNode node)) {
                // The source node goes; the target's node stays.
                node = nodes[keyword];
                nodes.Remove(keyword);
                node.Remove();
            } else {
                node = nodes[keyword];
                nodes.Remove(keyword);
                nodes.Add(dest, node);
            }
        }

        public void DeleteKeyword(string keyword) {
            nodes.Remove(keyword);
            Storage.Instance.RemoveKeyword(keyword);
        }

        private TreeNode CreateKeywordNode(string keyword) {
            TreeNode node = new TreeNode(keyword);
            node.ImageIndex = node.SelectedImageIndex = iconIndex;
            node.Tag = new KeywordFilesSource(keyword, this);
            return node;
        }
        
        /// <summary>
        /// A culture-sensitive comparison of node text.
        /// </summary>
        public int Compare(TreeNode a, TreeNode b) {
            return string.Compare(a.Text, b.Text);
        }
    }
}
