/*
 * Picks a thumbnail type for each file. A missing file gets an ErrorThumbnail. A file whose cached
 * PNG has the same write time gets a CachedThumbnail. Anything else with a known format gets a
 * RealtimeThumbnail. Cached images live in a hidden subfolder beside the source file, and
 * RegenerateThumbnail bypasses that cache.
 */
using BravoRa.Formats;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace BravoRa.Thumbnails {
    static class ThumbnailController {
        /// <summary>
        /// Lazy: a thumbnail is built only as each item is read.
        /// </summary>
        public static IEnumerable<IThumbnail> GenerateThumbnails(string path) {
            foreach (string filename in GetFilenames(path)) {
                yield return GetThumbnail(filename);
            }
        }

        /// <summary>
        /// Yields nothing for a missing folder and does not descend into subfolders.
        /// </summary>
        public static IEnumerable<string> GetFilenames(string path) {
            if (!Directory.Exists(path)) {
                yield break;
            }

            foreach (string filename in Directory.EnumerateFiles(path)) {
                if (FormatSelector.IsOpenable(filename)) {
                    yield return filename;
                }
            }
        }

        public static IThumbnail GetThumbnail(string filename) {
            string nativeFilename = ShellHelpers.ToUnc(filename);
            if (!File.Exists(nativeFilename)) {
                return new ErrorThumbnail(filename);
            }

            string cacheFilename = GetCachedFilename(nativeFilename);
            DateTime lastWrite = File.GetLastWriteTimeUtc(nativeFilename);
            // A cached thumbnail is reused only when its write time equals the source's, because
            // UpdateCache stamps it with the source's write time. They are compared to the
            // microsecond, the finest stamp that Mono on Linux sets.
            if (File.Exists(cacheFilename) && File.GetLastWriteTimeUtc(cacheFilename).Ticks / 10 == lastWrite.Ticks / 10) {
                try {
                    // If the cached image cannot be opened, the code falls through to rendering
                    // from the source.
                    return new CachedThumbnail(filename, cacheFilename);
                } catch { }
            }

            Func<Stream, IRenderable> creator = FormatSelector.GetCreatorFunc(nativeFilename);
            if (creator == null) {
                // Returns null when no renderer exists for the format.
                return null;
            }

            return new RealtimeThumbnail(filename, creator);
        }

        public static IThumbnail RegenerateThumbnail(IThumbnail thumbnail) {
            return RegenerateThumbnail(thumbnail.Filename);
        }

        public static IThumbnail RegenerateThumbnail(string filename) {
            string nativeFilename = ShellHelpers.ToUnc(filename);
            if (!File.Exists(nativeFilename)) {
                return new ErrorThumbnail(filename);
            }

            Func<Stream, IRenderable> creator = FormatSelector.GetCreatorFunc(filename);
            if (creator == null) {
                return null;
            }

            return new RealtimeThumbnail(filename, creator);
        }

        /// <summary>
        /// All errors are swallowed, so a failed cache write does not affect the thumbnail that was
        /// rendered.
        /// </summary>
        public static void UpdateCache(IThumbnail thumbnail, Image image) {
            string cacheFilename = ShellHelpers.ToUnc(GetCachedFilename(thumbnail.Filename));
            try {
                AssertCacheDirectory(cacheFilename);
                using(MemoryStream stream = new MemoryStream()) {
                    // Saving to a memory stream first to avoid locking the resulting file in case of an unsupported pixel format
                    image.Save(stream, ImageFormat.Png);
                    stream.Position = 0;

                    using(FileStream file = new FileStream(cacheFilename, FileMode.Create)) {
                        stream.CopyTo(file);
                    }
                }

                // This stamp is the value that GetThumbnail compares when deciding whether the
                // cache is fresh.
                File.SetLastWriteTimeUtc(cacheFilename, File.GetLastWriteTimeUtc(ShellHelpers.ToUnc(thumbnail.Filename)));
                File.SetCreationTime(cacheFilename, DateTime.UtcNow);
            } catch { }
        }

        /// <summary>
        /// The hidden attribute is set only when the folder is created here.
        /// </summary>
        internal static void AssertCacheDirectory(string cacheFilename) {
            string directory = Path.GetDirectoryName(cacheFilename);
            if(Directory.Exists(directory)) {
                return;
            }

            Directory.CreateDirectory(directory);
            File.SetAttributes(directory, FileAttributes.Hidden);
        }

        /// <summary>
        /// Example: "C:\pics\a.png" maps to "C:\pics\" + CacheDir + "\a.png" + CacheExt.
        /// </summary>
        internal static string GetCachedFilename(string filename) {
            return Path.Combine(
                Path.GetDirectoryName(filename),
                Settings.Instance.Basics.CacheDir,
                Path.GetFileName(filename) + Settings.Instance.Basics.CacheExt);
        }

        /// <summary>
        /// Checks only the suffix. FileIndexer deletes files in a cache folder that fail this test.
        /// </summary>
        public static bool IsValidCacheFile(string path) {
            return path.EndsWith(Settings.Instance.Basics.CacheExt);
        }
    }
}
