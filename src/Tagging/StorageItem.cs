/*
 * Holds what is stored per content hash: keywords, colours, notes and a rotate/flip transform kept
 * as an int for JSON, plus file references that exist only at runtime.
 */
using System.Collections.Generic;
using System.Drawing;
using Newtonsoft.Json;

namespace BravoRa.Tagging
{
    class StorageItem
    {
        public string Hash { get; set; }
        public HashSet<string> Keywords { get; } = new HashSet<string>();
        public HashSet<string> Colors { get; } = new HashSet<string>();
        public string Notes { get; set; }
        public int Transform { get; set; } // Serialized enum RotateFlipType

        [JsonIgnore]
        public RotateFlipType RotateFlipType
        {
            get
            {
                // Transform is cast directly, so storage.json holds the numeric values of
                // RotateFlipType.
                return (RotateFlipType)Transform;
            }
            set
            {
                Transform = (int)value;
            }
        }

        [JsonIgnore]
        public string KeywordsString
        {
            get
            {
                // Joined with spaces and parsed by Storage.ParseKeywords, so setting "a,b c" gives
                // a, b and c, and reading it back gives them space-separated in the set's order.
                return string.Join(" ", Keywords);
            }
            set
            {
                Keywords.Clear();
                Keywords.UnionWith(Storage.ParseKeywords(value));
            }
        }

        /// <summary>
        /// Files that have this hash (only used at runtime, other members are persisted).
        /// </summary>
        [JsonIgnore]
        public List<FileHash> Files { get; } = new List<FileHash>();

    }
}
