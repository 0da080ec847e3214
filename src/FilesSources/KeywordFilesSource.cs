/*
 * Lists the designs tagged with one keyword by searching Storage for it; the keyword also serves
 * as Path and fills the text shown when nothing matches.
 */
using BravoRa.Properties;
using BravoRa.Tagging;
using System.Collections.Generic;

namespace BravoRa.FilesSources {
    /// <summary>
    /// The designs tagged with one keyword.
    /// </summary>
    class KeywordFilesSource : IFilesSource {
        public KeywordFilesSource(string keyword, KeywordsIndexer indexer) {
            this.Path = keyword;
        }

        public string Path { get; }

        public string EmptyDescription {
            get {
                return string.Format(Resources.FileSourceNoContent, Path);
            }
        }

        public IEnumerable<string> GetFilenames() {
            // Storage is queried on every call; no result is kept here.
            return Storage.Instance.Search(Path);
        }
    }
}
