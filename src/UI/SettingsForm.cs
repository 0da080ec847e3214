/*
 * Fills the settings dialog from Settings.Instance when it loads, lets the user edit the indexed
 * folders, tick openable formats and reorder them, then exposes the edited state through read-only
 * properties. Those properties read the controls live, so the caller must read them while the form
 * still exists. OK and Cancel only set DialogResult; nothing in this class writes back to
 * Settings. The Up/Down buttons depend on SelectedFormat, which lvFormats_SelectedIndexChanged
 * keeps current after every selection change, including the reselection done by a move.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BravoRa.Formats;
using BravoRa.Properties;

namespace BravoRa.UI
{
    public partial class SettingsForm : Form
    {
        /// <summary>
        /// Only assigned through the SelectedFormat setter, so the Up/Down enabled state always
        /// matches it.
        /// </summary>
        private ListViewItem selectedFormat;

        public SettingsForm()
        {
            InitializeComponent();
        }

        private void SettingsForm_Load(object sender, EventArgs e)
        {
            lvIndexedDirs.BeginUpdate();
            // Each row's Tag holds the path, which IndexDirectories reads back later.
            foreach (string dir in Settings.Instance.SearchDirectories)
            {
                ListViewItem item = new ListViewItem(dir);
                item.Tag = dir;
                lvIndexedDirs.Items.Add(item);
            }
            lvIndexedDirs.EndUpdate();

            lvFormats.BeginUpdate();
            // Saved formats come first in their saved order, then any supported extension not
            // already present is appended. For example, saved [".pes", ".dst"] and supported
            // [".dst", ".jef", ".pes"] give [".pes", ".dst", ".jef"].
            List<string> allowExts = new List<string>(Settings.Instance.OpenableFormats);
            foreach (string tx_exten in FormatSelector.EnumerateSupportedExtensions())
                if (!allowExts.Contains(tx_exten)) allowExts.Add(tx_exten);
			
			// The status string decides which extensions get rows. "Trial" lists every extension.
			// Other listed statuses may add the first group of four, the second group, or both. A
			// status matching neither list leaves lvFormats empty.
			var retorno = LicenseVerifier.CheckLicenseStatus();
            foreach (string ext in allowExts)
            {
                if (retorno == "Trial")
                {
                    ListViewItem item = new ListViewItem(ext);
                    // Checked only if the extension was saved as openable, so appended extensions
                    // start unchecked.
                    item.Checked = Settings.Instance.OpenableFormats.Contains(ext);
                    item.Tag = ext;
                    lvFormats.Items.Add(item);
                }
                else
                {
                    if (retorno == "QuiltingTrailEmbroideryFull" || retorno == "QuiltingFullEmbroideryTrail" || 
                    retorno == "QuiltingFullEmbroideryExpired" || retorno == "QuiltingFullEmbroideryFull") {
                        if (ext == ".hqv" || ext == ".hqf" || ext == ".qli" || ext == ".hqwa")
                        {
                            ListViewItem item = new ListViewItem(ext);
                            item.Checked = Settings.Instance.OpenableFormats.Contains(ext);
                            item.Tag = ext;
                            lvFormats.Items.Add(item);
                        }
                    }
                    if (retorno == "QuiltingFullEmbroideryTrail" || retorno == "QuiltingTrailEmbroideryFull" || 
                    retorno == "QuiltingExpiredEmbroideryFull" || retorno == "QuiltingFullEmbroideryFull") {
                        if (ext == ".dst" || ext == ".jef" || ext == ".pcs" || ext == ".pes")
                        {
                            ListViewItem item = new ListViewItem(ext);
                            item.Checked = Settings.Instance.OpenableFormats.Contains(ext);
                            item.Tag = ext;
                            lvFormats.Items.Add(item);
                        }
                    }
                }
            }
            lvFormats.EndUpdate();
            
			cbExpandOnOpen.Checked = Settings.Instance.ExpandOnSelect;
            cbDeleteTrash.Checked = Settings.Instance.DeleteTrash;
            cbFormatOverlays.Checked = Settings.Instance.ShowFormatOverlays;
            cbIgnoreTheExtension.Checked = Settings.Instance.IgnoreTheExtension;
            cbTheDesignsToBeInTheSameFolder.Checked = Settings.Instance.TheDesignsToBeInTheSameFolder;
        }

        private void lvIndexedDirs_SelectedIndexChanged(object sender, EventArgs e)
        {
            btnRemoveDir.Enabled = lvIndexedDirs.SelectedItems.Count > 0;
        }

        /// <summary>
        /// Returns the first error message, or null if the path is acceptable. It compares against
        /// the list as currently edited, not the saved settings. For each existing entry it checks
        /// case-insensitive equality, then whether the new path is inside that entry, then the
        /// reverse. The drive is checked only after the loop.
        /// </summary>
        private string ValidateDirectoryErrors(string path)
        {
            foreach (string dir in IndexDirectories)
            {
                if (dir.Equals(path, StringComparison.InvariantCultureIgnoreCase))
                {
                    return string.Format(Properties.Resources.IndexDirAlreadyAdded, path);
                }
                if (Helpers.IsSubpathOf(path, dir))
                {
                    return string.Format(Properties.Resources.IndexDirSubdirOfExisting, path, dir);
                }
                if (Helpers.IsSubpathOf(dir, path))
                {
                    return string.Format(Properties.Resources.IndexDirSubdirExists, dir, path);
                }
            }

            if (Helpers.FindDriveInfo(path) == null)
            {
                return string.Format(Properties.Resources.IndexDirInvalid, Path.GetPathRoot(path));
            }

            return null;
        }

        /// <summary>
        /// Dereferences driveInfo without a null check, so it must run only after
        /// ValidateDirectoryErrors has passed the FindDriveInfo test. Network drives get one
        /// message, removable or CD drives another, and other drive types get null.
        /// </summary>
        private static string ValidateDirectoryWarnings(string path)
        {
            DriveInfo driveInfo = Helpers.FindDriveInfo(path);
            if (driveInfo.DriveType == DriveType.Network)
            {
                return string.Format(Properties.Resources.IndexDirNetwork, path);
            }
            else if (driveInfo.DriveType == DriveType.Removable || driveInfo.DriveType == DriveType.CDRom)
            {
                return string.Format(Properties.Resources.IndexDirRemovable, path);
            }
            return null;
        }

        private void btnAddDir_Click(object sender, EventArgs e)
        {
            string dir = ShellApiHelpers.ShowFolderDialog(this, "Select Folder to Add to Index", "index-folder");
            // A null result means the folder dialog returned no folder.
            if (dir == null)
            {
                return;
            }

            string error;
            error = ValidateDirectoryErrors(dir);
            if (error != null)
            {
                MessageBox.Show(this, error, Properties.Resources.IndexDirErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            error = ValidateDirectoryWarnings(dir);
            if (error != null)
            {
                // A warning still lets the folder be added, but only if the user answers Yes.
                if (MessageBox.Show(this, error, Properties.Resources.IndexDirWarningTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) !=
                    DialogResult.Yes)
                {
                    return;
                }
            }

            ListViewItem item = new ListViewItem(dir);
            item.Tag = dir;
            lvIndexedDirs.Items.Add(item);
            item.EnsureVisible();
            // Clearing first leaves only the new row selected. The selection change then enables
            // Remove through lvIndexedDirs_SelectedIndexChanged.
            lvIndexedDirs.SelectedItems.Clear();
            item.Selected = true;
        }

        private void btnRemoveDir_Click(object sender, EventArgs e)
        {
            // The selection is copied first because removing items while enumerating SelectedItems
            // would change the collection being iterated.
            List<ListViewItem> items = new List<ListViewItem>();
            foreach (ListViewItem item in lvIndexedDirs.SelectedItems)
            {
                items.Add(item);
            }
            if (MessageBox.Show(this, "Remove following directories from index?\n" + string.Join("\n", items.Select(i => (string) i.Tag)),
                                "Deletion Confirmation",
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }

            foreach (ListViewItem item in items)
            {
                lvIndexedDirs.Items.Remove(item);
            }
        }

        /// <summary>
        /// Yields each row's Tag in list order at the time it is enumerated, so it reflects any
        /// unsaved additions and removals.
        /// </summary>
        public IEnumerable<string> IndexDirectories
        {
            get
            {
                foreach (ListViewItem item in lvIndexedDirs.Items)
                {
                    yield return (string)item.Tag;
                }
            }
        }

        public IEnumerable<string> SelectedFormats
        {
            get
            {
                // Uses display order, so the order set with Up/Down is the order of the returned
                // extensions; unchecked rows are skipped.
                foreach (ListViewItem item in lvFormats.CheckedItems)
                {
                    yield return (string)item.Tag;
                }
            }
        }

        public bool IgnoreTheExtension
        {
            get
            {
                return cbIgnoreTheExtension.Checked;
            }
        }

        public bool TheDesignsToBeInTheSameFolder
        {
            get
            {
                return cbTheDesignsToBeInTheSameFolder.Checked;
            }
        }

        public bool ExpandOnSelect
        {
            get
            {
                return cbExpandOnOpen.Checked;
            }
        }

        public bool DeleteTrash
        {
            get
            {
                return cbDeleteTrash.Checked;
            }
        }

        public bool ShowFormatOverlays
        {
            get { return cbFormatOverlays.Checked; }
        }

        public ListViewItem SelectedFormat
        {
            get
            {
                return selectedFormat;
            }

            set
            {
                selectedFormat = value;
                // Up is disabled on the first row and Down on the last. With 3 rows and index 2,
                // Up is enabled (2 > 0) and Down is disabled (2 < 2 is false).
                btnFormatUp.Enabled = (value != null) && (value.Index > 0);
                btnFormatDown.Enabled = (value != null) && (value.Index < lvFormats.Items.Count - 1);
            }
        }

        private void lvFormats_SelectedIndexChanged(object sender, EventArgs e)
        {
            SelectedFormat = lvFormats.SelectedItems.Count > 0 ? lvFormats.SelectedItems[0] : null;
        }

        private void btnFormatUp_Click(object sender, EventArgs e)
        {
            // Relies on the button being enabled only when selectedFormat is non-null and not the
            // first row, so index - 1 is at least 0. Re-selecting the item raises
            // SelectedIndexChanged, which refreshes both buttons for the new position.
            ListViewItem item = selectedFormat;
            int index = item.Index;
            item.Remove();
            lvFormats.Items.Insert(index - 1, item);
            item.Selected = true;
        }

        private void btnFormatDown_Click(object sender, EventArgs e)
        {
            ListViewItem item = selectedFormat;
            int index = item.Index;
            item.Remove();
            // After the item is removed the list is one shorter, and index + 1 is still a valid
            // insert position because Down is enabled only below the last row.
            lvFormats.Items.Insert(index + 1, item);
            item.Selected = true;
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            ShellApiHelpers.OpenHelp(this, "settings");
        }

        private void SettingsForm_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            // Cancelling stops the form from entering the caption help-button mode. The caption
            // button then opens the same help topic as btnHelp.
            e.Cancel = true;
            ShellApiHelpers.OpenHelp(this, "settings");
        }
    }
}
