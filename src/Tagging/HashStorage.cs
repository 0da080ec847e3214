/*
 * A process-wide cache that maps lowercased file paths to FileHash records. It is read once from
 * hashCache.json in the settings directory and written back by Save. Instance stays null until
 * Load runs, so Load must come before any other use. OnFileIndexed recomputes a hash only when the
 * file's UTC write time differs from the cached one, and it updates existing records in place.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BravoRa.Tagging {
    internal class HashStorage {
        private Dictionary<string, FileHash> files = new Dictionary<string, FileHash>();

        private const string STORAGE_FILE = "hashCache.json";

        private static HashStorage instance;

        public static HashStorage Instance {
            get {
                return instance;
            }
        }

        /// <summary>
        /// A second call throws. A null deserialization result is turned into an exception inside
        /// the loader.
        /// </summary>
        public static void Load() {
            if (instance != null) {
                throw new InvalidOperationException("Duplicate HashStorage initialization is not allowed.");
            }
            instance = new HashStorage();

            StorageGuard.TryLoad(Path.Combine(Settings.GetSettingsDirectory(), STORAGE_FILE),
                (path) => {
                    List<FileHash> items = JsonHelper.DeserializeFromFile<List<FileHash>>(path);
                    if (items == null) {
                        throw new InvalidOperationException();
                    }

                    foreach (FileHash item in items) {
                        // Add throws when the file lists one path twice.
                        instance.files.Add(item.Path, item);
                    }
                },
                null
            );
        }

        public void Save() {
            string path = Path.Combine(Settings.GetSettingsDirectory(), STORAGE_FILE);
            StorageGuard.PrepareSave(path);

            List<FileHash> items = new List<FileHash>(from p in files select p.Value);
            JsonHelper.SerializeToFile(path, items, false);
        }

        /// <summary>
        /// Example: a cached entry whose write time equals the file's is returned without hashing.
        /// When hashing fails, the method returns null and adds no entry. An existing record is
        /// updated in place, so holders of that object see the new hash.
        /// </summary>
        public FileHash OnFileIndexed(string path) {
            path = path.ToLower();
            FileHash hash = null;
            DateTime lastWriteTime = File.GetLastWriteTimeUtc(ShellHelpers.ToUnc(path));

            if (files.TryGetValue(path, out hash)) {
                if (hash.LastWriteTime == lastWriteTime) {
                    return hash;
                }
            }

            string computedHash = Helpers.ComputeHash(path, 5);
            if (computedHash == null) {
                return null;
            }

            if (hash == null) {
                hash = new FileHash();
                hash.Path = path;
                files.Add(path, hash);
            }
            hash.LastWriteTime = lastWriteTime;
            hash.Hash = computedHash;

            return hash;
        }

        /// <summary>
        /// Returns the removed record, or null when the path was not cached.
        /// </summary>
        public FileHash OnFileRemoved(string path) {
            path = path.ToLower();
            if (!files.TryGetValue(path, out FileHash hash)) {
                return null;
            }

            files.Remove(path);
            return hash;
        }

        /// <summary>
        /// An unknown source is ignored. Add throws when the target is already cached.
        /// </summary>
        public void OnFileRenamed(string source, string target) {
            FileHash hash = OnFileRemoved(source);
            if (hash == null) {
                return;
            }

            hash.Path = target.ToLower();
            files.Add(hash.Path, hash);
        }

        /// <summary>
        /// Lazy over the live dictionary, so callers must copy the result before renaming or
        /// removing entries.
        /// </summary>
        public IEnumerable<string> EnumerateFiles(string scope) {
            return from p in files where Helpers.IsSubpathOf(p.Key, scope) select p.Value.Path;
        }

        public int FilesCount {
            get {
                return files.Count;
            }
        }
    }
}
