/*
 * Represents one drive as a row in a drive list, reading, when built, the last write time of the
 * sync file and the newest backup file on the drive root. The row's Tag points back to this
 * object; its first subitem shows the sync date and its second the backup date. The export methods
 * write the shared Storage instance to a file on the drive and refresh the matching subitem on
 * success. Every import and export failure is caught and shown as an error dialog rather than
 * rethrown.
 */
using System;
using System.IO;
using System.Windows.Forms;
using BravoRa.Tagging;

namespace BravoRa.UI
{
    internal class SyncDriveInfo
    {
        /// <summary>
        /// SyncTo writes this one fixed name and SyncFrom reads it, so each drive holds a single
        /// sync file.
        /// </summary>
        const string SYNC_NAME = "qpi_sync.qpi.json";

        public SyncDriveInfo(DriveInfo drive, int imageIndex)
        {
            string label = String.IsNullOrWhiteSpace(drive.VolumeLabel) ? "Removable Disk" : drive.VolumeLabel;
            Name = $"{label} ({drive.Name})";
            // DriveInfo.Name is the drive root, such as "E:\", ending in a separator, so file
            // names are appended to Letter directly.
            Letter = drive.Name;
            string syncFilePath = drive.Name + SYNC_NAME;
            if (File.Exists(syncFilePath))
            {
                SyncDate = File.GetLastWriteTime(syncFilePath);
            }
            // Keeps the latest write time among the backups; with no matching file, BackupDate
            // stays null.
            foreach (string backupFilePath in Directory.EnumerateFiles(drive.Name, "qpi_backup_*.qpi.json"))
            {
                DateTime dateTime = File.GetLastWriteTime(backupFilePath);
                if (BackupDate is null || dateTime > BackupDate.Value)
                {
                    BackupDate = dateTime;
                }
            }
            Item = new ListViewItem(Name)
            {
                Tag = this,
                ImageIndex = imageIndex
            };
            Item.SubItems.Add(SyncDate?.ToString());
            Item.SubItems.Add(BackupDate?.ToString());
        }

        public DateTime? BackupDate { get; private set; }
        public ListViewItem Item { get; }
        public string Letter { get; }
        public string Name { get; }
        public DateTime? SyncDate { get; private set; }

        public void CreateBackup(IWin32Window window)
        {
            // The name carries only the day, so backups made on the same day share one path.
            string path = string.Format("{0}qpi_backup_{1:yyyy-MM-dd}.qpi.json", Letter, DateTime.Now);
            try
            {
                Storage.Instance.Export(path);
                BackupDate = DateTime.Now;
                // Index 2 is the backup column, the second subitem added in the constructor after
                // the item's own text.
                Item.SubItems[2].Text = BackupDate.Value.ToString();
            }
            catch (Exception ex)
            {
                ShellApiHelpers.ShowErrorDialog(window, "Unable to export to:\n" + path, ex);
            }
        }

        public void SyncFrom(IWin32Window window, MainForm mainForm)
        {
            string path = Letter + SYNC_NAME;
            try
            {
                // SyncDate is left unchanged here; the main form is only told that keywords may
                // have changed.
                Storage.Instance.Import(path);
                mainForm.OnPossibleKeywordChange();
            }
            catch (Exception ex)
            {
                ShellApiHelpers.ShowErrorDialog(window, "Unable to import from:\n" + path, ex);
            }
        }

        public void SyncTo(IWin32Window window)
        {
            string path = Letter + SYNC_NAME;
            try
            {
                Storage.Instance.Export(path);
                SyncDate = DateTime.Now;
                // Index 1 is the sync column, the first subitem added in the constructor.
                Item.SubItems[1].Text = SyncDate.Value.ToString();
            }
            catch (Exception ex)
            {
                ShellApiHelpers.ShowErrorDialog(window, "Unable to export to:\n" + path, ex);
            }
        }
    }
}
