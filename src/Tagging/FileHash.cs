/*
 * Holds one indexed file's path, content hash and UTC last write time. Setting Path also stores
 * the name without extension, which Filename exposes and JSON serialization skips.
 */
using Newtonsoft.Json;
using System;

namespace BravoRa.Tagging {
    class FileHash {
        private string path;
        private string filename;

        public string Path {
            get {
                return path;
            }
            set {
                path = value;
                filename = System.IO.Path.GetFileNameWithoutExtension(value);
            }
        }

        public string Hash { get; set; }

        public DateTime LastWriteTime { get; set; }

        [JsonIgnore]
        public string Filename {
            get {
                return filename;
            }
        }
    }
}
