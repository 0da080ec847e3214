/*
 * Copies the given archive entries into one folder, one entry per step, so StepsCount matches the
 * steps the job reports. Files are written under each entry's bare name, so archive folders are
 * dropped and a later entry with the same name replaces an earlier one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;

namespace BravoRa.BatchJobs
{
    /// <summary>
    /// Extracts archive entries into one folder, overwriting, one entry per step.
    /// </summary>
    class ZipExtractJob : IBatchJob
    {
        private readonly List<ZipArchiveEntry> entries;
        private readonly string targetPath;

        public ZipExtractJob(IEnumerable<ZipArchiveEntry> entries, string targetPath)
        {
            this.entries = entries.ToList();
            this.targetPath = targetPath;
        }

        public int StepsCount => entries.Count;

        public void Run(Action<int, string> progress, CancellationToken token)
        {
            Directory.CreateDirectory(targetPath);
            // Cancellation is checked only between entries, so an entry already being copied is
            // finished first.
            for (int i = 0; i < entries.Count && !token.IsCancellationRequested; i++)
            {
                progress(i, entries[i].Name);
                using (Stream source = entries[i].Open())
                using (Stream target = new FileStream(Path.Combine(targetPath, entries[i].Name), FileMode.Create))
                {
                    source.CopyTo(target);
                }
            }
        }
    }
}
