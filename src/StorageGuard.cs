using System;
using System.IO;

namespace BravoRa
{
    /// <summary>
    /// Keeps one backup per data file, stored beside it as path + ".backup".
    /// </summary>
    static class StorageGuard
    {
        static string BuildBackupPath(string path)
        {
            return path + ".backup";
        }

        /// <summary>
        /// Shold be called before saving file at location "<paramref name="path"/>
        /// This function moves (replaces) existing file into "backup" file
        /// </summary>
        /// <param name="path">Path to file which is going to be saved</param>
        public static void PrepareSave(string path)
        {
            var backupPath = BuildBackupPath(path);

            // With no current file, the old backup is kept, so the only surviving copy is not
            // lost.
            if (File.Exists(path))
            {
                // The old backup is deleted first because File.Move fails when the target exists.
                // A missing backup does not make File.Delete throw.
                File.Delete(backupPath);
                File.Move(path, backupPath);
            }
        }

        /// <summary>
        /// Load data from the file "<paramref name="path"/>"
        /// if file does not exists or invalid then tries to load from the backup-file (<paramref name="path"/> + ".backup")
        /// </summary>
        /// <param name="path">Path to the main file</param>
        /// <param name="loadAction">Actual function to load data, this function might throw an exception in case of the file is invalid</param>
        /// <param name="failureAction">This function is called when all possible ways are exhausted, reset store to its default state</param>
        public static void TryLoad(string path, Action<string> loadAction, Action<string> failureAction)
        {
            try
            {
                // Any exception from loadAction is treated as an invalid file, and loading falls
                // through to the backup.
                if (File.Exists(path))
                {
                    loadAction(path);
                    return;
                }
            }
            catch (Exception)
            {
            }

            try
            {
                // The unreadable main file is removed, so the next PrepareSave cannot move it over
                // the good backup.
                File.Delete(path);
            }
            catch
            {
            }

            var backup = BuildBackupPath(path);
            try
            {
                if (File.Exists(backup))
                {
                    loadAction(backup);
                    return;
                }
            }
            catch (Exception)
            {
            }

            // failureAction receives the main path, not the backup path.
            if (failureAction != null)
                failureAction(path);
        }
    }
}
