/*
 * Keeps the tag database: one item per content hash with keywords, colours, notes and a transform,
 * plus a set of favourite hashes, all held in a single instance created by Load. Indexing attaches
 * file paths to items at runtime through OnFileIndexed, and the searches map matching items back
 * to those paths. The keyword, favourite, import and purge methods call NotifyChanged. It writes
 * the persisted subset to storage.json at once unless a BeginUpdate/EndUpdate batch is open.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace BravoRa.Tagging
{
    class Storage
    {
        /// <summary>
        /// Characters that split keyword input; ValidateKeyword rejects any keyword containing one.
        /// </summary>
        private static readonly char[] SUPPORTED_DELIMITERS = { ' ', ',', ';' };
        private const string STORAGE_FILE = "storage.json";
        /// <summary>
        /// A search token that matches an empty keyword or colour set; it never matches a filename.
        /// </summary>
        public const string EMPTY_SEARCH_PATTERN = "\"\"";

        private static Storage instance;

        /// <summary>
        /// Null until Load has run.
        /// </summary>
        public static Storage Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Also holds items created only by indexing, which Save leaves out.
        /// </summary>
        public List<StorageItem> items;
        /// <summary>
        /// Holds content hashes, not paths, so a favourite follows a design to every file that has
        /// its hash.
        /// </summary>
        private HashSet<string> favorites = new HashSet<string>();

        /// <summary>
        /// Must be called once before Instance is used; a second call throws.
        /// </summary>
        public static void Load()
        {
            if (instance != null)
                throw new InvalidOperationException("Duplicate Storage initialization is not allowed.");

            instance = new Storage();
            // The first callback takes the file's items and favourites and throws on a null
            // result; the second sets empty collections.
            StorageGuard.TryLoad(Path.Combine(Settings.GetSettingsDirectory(), STORAGE_FILE),
                path =>
                {
                    StorageData data = JsonHelper.DeserializeFromFile<StorageData>(path);
                    if (data == null)
                        throw new InvalidOperationException();

                    instance.items = data.Items;
                    instance.favorites = data.Favorites;
                },
                path =>
                {
                    instance.items = new List<StorageItem>();
                    instance.favorites = new HashSet<string>();
                });
        }

        public void Save()
        {
            string path = Path.Combine(Settings.GetSettingsDirectory(), STORAGE_FILE);
            StorageGuard.PrepareSave(path);

            StorageData data = new StorageData();
            // Items with no keywords, blank notes and no transform are dropped, so hashes that were
            // only indexed never reach the file.
            data.Items = new List<StorageItem>(items.Where(i => i.Keywords.Count > 0 || !string.IsNullOrWhiteSpace(i.Notes) || i.Transform != 0));
            data.Favorites = favorites;

            JsonHelper.SerializeToFile(path, data, false);
        }
        /// <summary>
        /// Splits on space, comma and semicolon and drops empty pieces: "red, blue;;green" gives
        /// red, blue and green.
        /// </summary>
        public static IEnumerable<string> ParseKeywords(string s)
        {
            return s.Split(SUPPORTED_DELIMITERS, StringSplitOptions.RemoveEmptyEntries);
        }
        public static bool ValidateKeyword(string s)
        {
            if(string.IsNullOrWhiteSpace(s))
            return false;

            foreach (char c in SUPPORTED_DELIMITERS)
                if (s.Contains(c))
                    return false;

            return true;
        }

        /// <summary>
        /// Inside a BeginUpdate batch this does nothing, and EndUpdate saves when the last batch
        /// closes.
        /// </summary>
        public void NotifyChanged()
        {
            if (updateCount > 0)
            return;

            Save();
        }

        /// <summary>
        /// Searches by keyword.
        /// </summary>
        /// <param name="keywords">Input keywords</param>
        /// <param name="scope">Scope lock, or empty if not used</param>
        /// <param name="useAndLogic">Use logical AND to search, otherwise OR</param>
        /// <returns>Paths to all matching files</returns>
        public IEnumerable<string> Search(IEnumerable<string> keywords, string scope, bool useAndLogic)
        {
            bool hasScope = false;
            if(!string.IsNullOrEmpty(scope))
            {
                scope = scope.ToLower();
                hasScope = true;
            }

            // Search terms are lowercased, and keyword sets compare exact strings, so a term
            // matches a stored keyword only in its lowercase form.
            List<string> kw = new List<string>(keywords.Select(k => k.ToLower()));
            foreach (var item in items)
            {
                // Keywords are tried first, then colours; only when neither matches are the item's
                // files tested by filename. Scope applies in every branch.
                if(CompareKeywords(kw, item.Keywords, useAndLogic))
                {
                    foreach (var f in item.Files)
                        if(!hasScope || Helpers.IsSubpathOf(f.Path, scope))
                            yield return f.Path;
                }
                // Only an item with colours is tried: the empty pattern would match every design
                // without colours, and so the tagged ones too.
                else if(item.Colors.Count > 0 && CompareKeywords(kw, item.Colors, useAndLogic))
                {
                    foreach (var f in item.Files)
                        if(!hasScope || Helpers.IsSubpathOf(f.Path, scope))
                            yield return f.Path;
                }
                else
                {
                    foreach (var f in item.Files)
                        if(!hasScope || Helpers.IsSubpathOf(f.Path, scope))
                            if(CompareFilename(kw, f.Filename, useAndLogic))
                                yield return f.Path;
                }
            }
        }
        /// <summary>
        /// Exact, case-sensitive match of one keyword, with no scope and no lowercasing.
        /// </summary>
        public IEnumerable<string> Search(string keyword)
        {
            return items.Where(i => i.Keywords.Contains(keyword)).SelectMany(i => i.Files).Select(f => f.Path);
        }
        public IEnumerable<string> SearchNotes(string input)
        {
            foreach(var i in items)
            {
                if (string.IsNullOrWhiteSpace(i.Notes))
                    continue;

                if (i.Files.Count == 0)
                    continue;

                // Case-insensitive substring match under the invariant culture.
                if (CultureInfo.InvariantCulture.CompareInfo.IndexOf(i.Notes, input, CompareOptions.IgnoreCase) != -1)
                    foreach (var f in i.Files)
                        yield return f.Path;
            }
        }
        /// <summary>
        /// Creates the item on the first sight of a hash; a file already listed, as judged by its
        /// Equals, is not added again.
        /// </summary>
        public void OnFileIndexed(FileHash hash)
        {
            var item = FindItemByHash(hash.Hash);
            if (item == null)
            {
                item = new StorageItem();
                item.Hash = hash.Hash;
                items.Add(item);
            }

            if (!item.Files.Contains(hash))
                item.Files.Add(hash);
        }
        public IEnumerable<string> EnumerateFiles(string scope)
        {
            scope = scope.ToLower();
            foreach (var item in items)
                foreach (var f in item.Files)
                    if (Helpers.IsSubpathOf(f.Path, scope))
                        yield return f.Path;
        }
        /// <summary>
        /// With onlyWithFiles set, keywords of items that have no indexed file are left out; a
        /// keyword shared by several items appears once.
        /// </summary>
        public IEnumerable<string> EnumerateKeywords(bool onlyWithFiles)
        {
            return items.Where(i => !onlyWithFiles || i.Files.Count > 0).SelectMany(i => i.Keywords).Distinct();
        }
        /// <summary>
        /// New hashes are added whole. For a known hash only keywords are merged, and notes are
        /// filled only if blank, so its transform and colours stay.
        /// </summary>
        public void Import(string path)
        {
            var list = JsonHelper.DeserializeFromFile<List<StorageItem>>(path);
            foreach(var item in list)
            {
                StorageItem existing = FindItemByHash(item.Hash);
                if(existing == null)
                {
                    items.Add(item);
                }
                else
                {
                    existing.Keywords.UnionWith(item.Keywords);
                    if (string.IsNullOrWhiteSpace(existing.Notes) && !string.IsNullOrWhiteSpace(item.Notes))
                        existing.Notes = item.Notes;
                }
            }
            NotifyChanged();
        }
        public void Export(string path)
        {
            // Unlike Save, this leaves out items that have only a transform.
            List<StorageItem> list = new List<StorageItem>(items.Where(i => i.Keywords.Count > 0 || !string.IsNullOrWhiteSpace(i.Notes)));
            JsonHelper.SerializeToFile(path, list, false);
        }
        public StorageItem FindItem(string path)
        {
            // A linear scan comparing stored paths as they are against the lowercased input; the
            // first item listing it is returned.
            path = path.ToLower();
            foreach (var item in items)
            {
                foreach (var file in item.Files)
                    if (file.Path == path)
                        return item;
            }
            return null;
        }
        public StorageItem FindItemByHash(string hash)
        {
            foreach(var item in items)
            {
                if(item.Hash == hash)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Favourite hashes with no item, or whose item has no indexed files, yield nothing.
        /// </summary>
        public IEnumerable<string> EnumerateFavorites()
        {
            foreach(var f in favorites)
            {
                StorageItem item = FindItemByHash(f);
                if(item != null)
                {
                    foreach (var file in item.Files)
                        yield return file.Path;
                }
            }
        }

        /// <summary>
        /// A path that is not indexed is never a favourite.
        /// </summary>
        public bool IsFavorite(string path)
        {
            StorageItem item = FindItem(path);
            if (item == null)
                return false;

            return favorites.Contains(item.Hash);
        }
        public bool IsFavorite(StorageItem item)
        {
            return favorites.Contains(item.Hash);
        }
        public void AddToFavorites(StorageItem item)
        {
            favorites.Add(item.Hash);
            NotifyChanged();
        }
        public void RemoveFromFavorites(StorageItem item)
        {
            favorites.Remove(item.Hash);
            NotifyChanged();
        }

        /// <summary>
        /// Drops only the runtime paths and saves nothing; items, tags and favourites stay until
        /// files are indexed again.
        /// </summary>
        public void CleanupFileReferences()
        {
            foreach (var item in items)
                item.Files.Clear();
        }
        /// <summary>
        /// Items whose content hash is shared by more than one file.
        /// </summary>
        public IEnumerable<StorageItem> EnumerateDuplicateItems()
        {
            return items.Where(i => i.Files.Count > 1);
        }
        /// <summary>
        /// Exact match; an item that already has dest just loses source, since the set holds dest
        /// once.
        /// </summary>
        public void RenameKeyword(string source, string dest)
        {
            foreach(var item in items)
            {
                if(item.Keywords.Contains(source))
                {
                    item.Keywords.Remove(source);
                    item.Keywords.Add(dest);
                }
            }
            NotifyChanged();
        }

        public void RemoveKeyword(string keyword)
        {
            foreach (var item in items)
                item.Keywords.Remove(keyword);
            NotifyChanged();
        }
        public void Purge()
        {
            // Items stay in place; Save then drops all but those with a transform.
            foreach (var item in items)
            {
                item.Notes = null;
                item.Keywords.Clear();
            }
            favorites.Clear();
            NotifyChanged();
        }

        /// <summary>
        /// Depth of open BeginUpdate calls; NotifyChanged saves only at zero.
        /// </summary>
        int updateCount;
        public void BeginUpdate()
        {
            updateCount++;
        }
        /// <summary>
        /// Begin, Begin, AddToFavorites, End, End saves only at the second End; an extra End is
        /// clamped to zero and saves again.
        /// </summary>
        public void EndUpdate()
        {
            updateCount--;
            if (updateCount <= 0)
            {
                updateCount = 0;
                NotifyChanged();
            }
        }

        /// <summary>
        /// Counts every item, including ones made only by indexing.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return items.Count == 0;
            }
        }

        /// <summary>
        /// A case-sensitive substring test of each keyword against the filename: AND needs every
        /// keyword to occur, OR needs any. With no keywords, AND gives true and OR gives false.
        /// </summary>
        public static bool CompareFilename(List<string> keywords, string filename, bool useAndLogic)
        {
            for (int i = 0, l = keywords.Count; i < l; i++)
            {
                string keyword = keywords[i];
                bool any = false;
                if (keyword != EMPTY_SEARCH_PATTERN)
                    if (filename.Contains(keyword))
                        any = true;

                if (useAndLogic)
                {
                    if (!any)
                        return false;
                }
                else
                {
                    if (any)
                        return true;
                }
            }

            return useAndLogic;
        }
        /// <summary>
        /// A keyword matches when actual contains it, or when it is EMPTY_SEARCH_PATTERN and actual
        /// is empty. For "red" plus the empty pattern against {red}, AND fails on the second term
        /// and OR succeeds on the first. An empty list gives true for AND and false for OR.
        /// </summary>
        public static bool CompareKeywords(List<string> required, HashSet<string> actual, bool useAndLogic)
        {
            for (int i = 0, l = required.Count; i < l; i++)
            {
                string keyword = required[i];

                bool any = false;
                if (keyword == EMPTY_SEARCH_PATTERN && actual.Count == 0)
                    any = true;
                else if (actual.Contains(keyword))
                    any = true;

                if (!useAndLogic && any)
                    return true;

                if (useAndLogic && !any)
                    return false;
            }

            return useAndLogic;
        }

        /// <summary>
        /// Shape of storage.json: the saved items and the favourite hashes.
        /// </summary>
        private class StorageData
        {
            public List<StorageItem> Items { get; set; }
            public HashSet<string> Favorites { get; set; }
        }
    }
}
