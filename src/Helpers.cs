/*
 * Shared static helpers: shortening paths for display, a case-insensitive test of whether one path
 * lies under another, finding a drive, reading whole streams, MD5 file hashes, and walking or
 * ordering WinForms tree nodes. ComputeHash(string) opens the file in the long-path form from
 * ToUnc, reads all of it with ReadAllBytes, and passes the bytes to ComputeHash(byte[]). The tree
 * helpers treat any node whose Tag is an IFilesSource as a provider of filenames.
 */
using BravoRa.FilesSources;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace BravoRa
{
    static class Helpers
    {
        /// <summary>
        /// Shortens the path by cutting it at a directory separator and replacing the end with "..."
        /// </summary>
        /// <param name="path">The path that should be shortened</param>
        /// <param name="limit">The maximum number of characters to return</param>
        public static string ShortenPath(string path, int limit)
        {
            // A null, empty or shorter path comes back unchanged; a path exactly limit characters
            // long still goes through the cut.
            if (string.IsNullOrEmpty(path) || path.Length < limit)
                return path;

            int pos = path.Length - 1;
            // Three characters are set aside for the "..." that replaces the cut part.
            limit -= 3;

            for (; ; )
            {
                int prev = path.LastIndexOf(Path.DirectorySeparatorChar, pos);

                // With no separator left that fits, the path is cut at the limit.
                if (prev == -1)
                    return path.Substring(0, limit) + "...";

                // The search runs right to left and stops at the first separator at or before the
                // reduced limit, e.g. "C:\a\bcdef\g.txt" with limit 10 (reduced to 7) rejects the
                // separator at 10, takes the one at 4, and gives "C:\a\...".
                if (prev <= limit)
                    return path.Substring(0, prev + 1) + "...";

                pos = prev - 1;
            }
        }

        /// <summary>
        /// Shortens the path by cutting it at a directory separator and replacing the beginning with "..."
        /// </summary>
        /// <param name="path">The path that should be shortened</param>
        /// <param name="limit">The maximum number of characters to return</param>
        public static string ShortenPathStart(string path, int limit)
        {
            if (string.IsNullOrEmpty(path) || path.Length < limit)
                return path;

            int pos = 0;
            // Walks separators left to right and keeps the tail from the first one whose tail
            // fits, e.g. "C:\a\bcdef\g.txt" with limit 10 (reduced to 7) skips tails of 14 and 12
            // characters and stops at 6, giving "...\g.txt".
            limit -= 3;

            for (; ; )
            {
                int next = path.IndexOf(Path.DirectorySeparatorChar, pos);

                // With no separator left, the rest of the path is kept whole, even if it is longer
                // than the limit.
                if (next == -1)
                    return "..." + path.Substring(pos);

                if (path.Length - next <= limit)
                {
                    // The tail is kept from this separator on.
                    pos = next;
                    break;
                }

                pos = next + 1;
            }

            return "..." + path.Substring(pos);
        }

        public static bool IsSubpathOf(string targetPath, string rootPath)
        {
            // Both paths are lowercased so the test ignores case; a trailing separator on the root
            // is dropped from len, so "c:\data\" and "c:\data" behave alike.
            targetPath = targetPath.ToLower();
            rootPath = rootPath.ToLower();

            int len = rootPath.Length;
            if (rootPath[len - 1] == Path.DirectorySeparatorChar)
                len--;

            for (int i = 0; ; i++)
            {
                if (i == targetPath.Length)
                {
                    // The target ran out, so it is under the root only if it is exactly the root.
                    return i == len;
                }
                if (i == len)    //paths are equal to the path-separator char
                {
                    // Requiring a separator here keeps a sibling such as "c:\data2" from counting
                    // as under "c:\data".
                    return targetPath[i] == Path.DirectorySeparatorChar;
                }
                if (targetPath[i] != rootPath[i])
                {
                    return false;
                }
            }
        }

        public static DriveInfo FindDriveInfo(string path)
        {
            // The drive name is compared with the root using exact, case-sensitive equality, and
            // drives that are not ready are skipped; null means no match.
            path = Path.GetPathRoot(path);
            foreach (var drive in DriveInfo.GetDrives())
            {
                if (!drive.IsReady)
                    continue;
                if (drive.Name.Equals(path))
                    return drive;
            }
            return null;
        }

        public static string ReadAllText(Stream stream)
        {
            // Disposing the reader also closes the stream passed in.
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }

        public static string ReadAllText(Stream stream, Encoding encoding)
        {
            using (var reader = new StreamReader(stream, encoding))
                return reader.ReadToEnd();
        }

        public static byte[] ReadAllBytes(Stream stream)
        {
            // The buffer is sized from Length, so the stream must support it, and the read starts
            // at the current position.
            byte[] buffer = new byte[stream.Length];
            // Read may return fewer bytes than asked, so it is called until the buffer is full or
            // the stream ends.
            int read = 0, count;
            while (read < buffer.Length && (count = stream.Read(buffer, read, buffer.Length - read)) > 0)
                read += count;
            return buffer;
        }

        public static string ComputeHash(string filepath, int triesCount = 5)
        {
            FileStream fs = null;
            // A failed open is retried after 100 ms, so the default 5 tries wait about half a
            // second at most; null is returned if none succeeds.
            for (int i = 0; i < triesCount; i++)
            {
                try
                {
                    fs = new FileStream(filepath.ToUnc(), FileMode.Open, FileAccess.Read);
                }
                catch
                {
                    Thread.Sleep(100);
                    continue;
                }
                break;
            }

            if (fs == null)
                return null;

            // The whole file is loaded into memory before hashing.
            var hash = ComputeHash(ReadAllBytes(fs));
            fs.Dispose();
            return hash;
        }

        public static string ComputeHash(byte[] data)
        {
            using (var md5 = new MD5CryptoServiceProvider())
            {
                // The 16-byte MD5 digest becomes a 24-character Base64 string.
                return Convert.ToBase64String(md5.ComputeHash(data), Base64FormattingOptions.None);
            }
        }

        public static IEnumerable<string> EnumerateFilesRecursive(this TreeNode node)
        {
            // Lazy depth-first walk: a node's own filenames come before those of its children, in
            // node order, and duplicates are not removed.
            if (node.Tag is IFilesSource src)
            {
                foreach (var item in src.GetFilenames())
                    yield return item;
            }
            foreach (TreeNode item in node.Nodes)
            {
                foreach (var f in EnumerateFilesRecursive(item))
                    yield return f;
            }
        }

        public static IEnumerable<TreeNode> EnumerateAllChildren(this TreeNode node)
        {
            // Pre-order walk of all descendants, not including the starting node.
            foreach (TreeNode child in node.Nodes)
            {
                yield return child;

                foreach (TreeNode n in EnumerateAllChildren(child))
                    yield return n;
            }
        }

        public static void InsertSorted(this TreeNode parent, TreeNode value)
        {
            for (int i = 0; i < parent.Nodes.Count; i++)
            {
                // The new node goes before the first child whose text is equal or greater,
                // ignoring case, e.g. "banana" lands between "apple" and "Cherry"; the order holds
                // only if the children are already sorted.
                if (string.Compare(parent.Nodes[i].Text, value.Text, StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    parent.Nodes.Insert(i, value);
                    return;
                }
            }
            parent.Nodes.Add(value);
        }
    }
}
