/*
 * Wraps Windows API Code Pack task dialogs and common file dialogs, plus shell launching, for the
 * UI. Each task dialog button is a custom button whose click closes the dialog with its own
 * TaskDialogResult, so Show returns the result of the button that was pressed. A non-null help tag
 * adds a Help button, and the file dialogs always add one; it opens a URL built from the settings'
 * HelpUrlFormat. File dialogs list the settings' search directories as places and return the
 * chosen path, or null on cancel. The Open helpers start targets through the shell and report
 * failures in a message box rather than throwing.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.WindowsAPICodePack.Dialogs.Controls;
using System;
using System.Windows.Forms;

namespace BravoRa
{
    static class ShellApiHelpers
    {
        #region Dialogs

        /// <summary>
        /// The click closes the dialog with this button's result, which becomes the value returned
        /// by Show.
        /// </summary>
        private static void CreateButton(this TaskDialog dlg, IWin32Window owner, string text, TaskDialogResult result)
        {
            var button = new TaskDialogButton {
                Text = text
            };
            button.Click += (s, e) => {
                dlg.Close(result);
            };
            dlg.Controls.Add(button);
        }

        private static void CreateStandardButtons(this TaskDialog dlg, TaskDialogStandardButtons buttons, IWin32Window owner)
        {
            // Flags are checked in a fixed order (OK, Yes, No, Cancel, Retry, Close), which sets
            // the button order; a flag outside these six makes no button, e.g. Yes|No gives "Yes"
            // then "No".
            if ((buttons & TaskDialogStandardButtons.Ok) != 0)
                CreateButton(dlg, owner, "OK", TaskDialogResult.Ok);
            if ((buttons & TaskDialogStandardButtons.Yes) != 0)
                CreateButton(dlg, owner, "Yes", TaskDialogResult.Yes);
            if ((buttons & TaskDialogStandardButtons.No) != 0)
                CreateButton(dlg, owner, "No", TaskDialogResult.No);
            if ((buttons & TaskDialogStandardButtons.Cancel) != 0)
                CreateButton(dlg, owner, "Cancel", TaskDialogResult.Cancel);
            if ((buttons & TaskDialogStandardButtons.Retry) != 0)
                CreateButton(dlg, owner, "Retry", TaskDialogResult.Retry);
            if ((buttons & TaskDialogStandardButtons.Close) != 0)
                CreateButton(dlg, owner, "Close", TaskDialogResult.Close);
        }

        private static void CreateHelpButton(this TaskDialog dlg, IWin32Window owner, string helpTag)
        {
            // With a null tag there is neither a Help button nor a HelpInvoked handler.
            if (helpTag == null)
                return;

            var button = new TaskDialogButton {
                Text = "Help",
            };
            // The Help button and the dialog's own help request open the same page, and neither
            // one closes the dialog.
            button.Click += (s, e) => {
                OpenHelp(owner, helpTag);
            };
            dlg.Controls.Add(button);
            dlg.HelpInvoked += (s, e) => {
                OpenHelp(owner, helpTag);
            };
        }

        public static TaskDialogResult ShowYesNoDialog(IWin32Window owner, string title, string instruction, string text,
            TaskDialogStandardIcon icon, string helpTag = null)
        {
            // Yes and No are made as custom buttons paired with the Yes and No results.
            return ShowTaskDialog(owner, title, instruction, text, icon,
                new[] { "Yes", "No" }, new[] { TaskDialogResult.Yes, TaskDialogResult.No }, helpTag);
        }

        public static void ShowErrorDialog(IWin32Window owner, string operation, Exception e)
        {
            // Only the exception message is shown, not its type or stack trace.
            ShowErrorDialog(owner, operation, e.Message);
        }

        public static void ShowErrorDialog(IWin32Window owner, string operation, string description)
        {
            // Uses a single OK button and no Help button.
            ShowTaskDialog(owner, "Failure", operation, description, TaskDialogStandardIcon.Error, TaskDialogStandardButtons.Ok, null);
        }

        public static TaskDialogResult ShowTaskDialog(IWin32Window owner, string title, string instruction, string text,
            TaskDialogStandardIcon icon, TaskDialogStandardButtons buttons, string helpTag = null)
        {
            // The owner's Handle is read here, so owner must not be null; the dialog is centered
            // on it.
            using (var dlg = new TaskDialog { 
                StartupLocation = TaskDialogStartupLocation.CenterOwner,
                Caption = title,
                InstructionText = instruction,
                Text = text,
                Icon = icon,
                OwnerWindowHandle = owner.Handle
            }) {
                CreateStandardButtons(dlg, buttons, owner);
                CreateHelpButton(dlg, owner, helpTag);
                // Show blocks until a button closes the dialog; the using block then disposes it.
                return dlg.Show();
            }
        }

        public static TaskDialogResult ShowTaskDialog(IWin32Window owner, string title, string instruction, string text,
            TaskDialogStandardIcon icon, string[] buttonTexts, TaskDialogResult[] buttonResults, string helpTag)
        {
            // Texts and results pair by index, so a length mismatch throws before any dialog is
            // built.
            if (buttonResults.Length != buttonTexts.Length)
                throw new ArgumentException();

            using (var dlg = new TaskDialog {
                StartupLocation = TaskDialogStartupLocation.CenterOwner,
                Caption = title,
                InstructionText = instruction,
                Text = text,
                Icon = icon,
                OwnerWindowHandle = owner.Handle
            }) {
                for (int i = 0; i < buttonTexts.Length; i++)
                {
                    // A for loop shares one variable across iterations, so each click handler
                    // captures its own copy; capturing i directly would read buttonResults at
                    // index Length and throw.
                    var index = i;
                    var button = new TaskDialogButton {
                        Text = buttonTexts[i]
                    };
                    button.Click += (s, e) => {
                        dlg.Close(buttonResults[index]);
                    };
                    dlg.Controls.Add(button);

                }
                CreateHelpButton(dlg, owner, helpTag);
                return dlg.Show();
            }
        }

        #endregion

        #region File Dialogs

        public static void SetFileDialogPlaces(this CommonFileDialog dialog)
        {
            dialog.ShowPlacesList = true;
            foreach (var dir in Settings.Instance.SearchDirectories)
            {
                try
                {
                    // An exception from AddPlace is swallowed, so one failing directory does not
                    // stop the rest from being added.
                    dialog.AddPlace(dir, FileDialogAddPlaceLocation.Top);
                }
                catch
                {
                }
            }
        }

        public static void AddHelpButton(this CommonFileDialog dialog, IWin32Window owner, string helpTag)
        {
            // Unlike CreateHelpButton, this adds the button even when helpTag is null; the click
            // opens help without closing the dialog.
            var button = new CommonFileDialogButton("Help");
            button.Click += (s, e) => {
                OpenHelp(owner, helpTag);
            };
            dialog.Controls.Add(button);
        }

        public static string ShowFolderDialog(IWin32Window owner, string title, string helpTag, string initialPath = null)
        {
            using (var dlg = new CommonOpenFileDialog {
                IsFolderPicker = true,
                Multiselect = false,
                Title = title,
                InitialDirectory = initialPath,
            })
            {
                dlg.SetFileDialogPlaces();
                dlg.AddHelpButton(owner, helpTag);
                // Returns null unless the user confirms, otherwise the single chosen folder.
                if (dlg.ShowDialog(owner.Handle) != CommonFileDialogResult.Ok)
                    return null;
                return dlg.FileName;
            }
        }

        public static string ShowOpenDialog(IWin32Window owner, string helpTag, string filterName, string filterExts, string initialPath = null)
        {
            using (var dlg = new CommonOpenFileDialog {
                Filters = {
                        new CommonFileDialogFilter {
                            // filterExts fills one Extensions entry, so the filter holds whatever
                            // that single string names.
                            ShowExtensions = true,
                            DisplayName = filterName,
                            Extensions = { filterExts }
                        }
                    },
                IsFolderPicker = false,
                Multiselect = false,
                InitialDirectory = initialPath
            }) {
                dlg.SetFileDialogPlaces();
                dlg.AddHelpButton(owner, helpTag);
                if (dlg.ShowDialog(owner.Handle) != CommonFileDialogResult.Ok)
                    return null;
                return dlg.FileName;
            }
        }

        public static string ShowSaveDialog(IWin32Window owner, string helpTag, string filterName, string filterExts,
            string defaultExt = null, string initialPath = null)
        {
            using (var dlg = new CommonSaveFileDialog {
                Filters = {
                        new CommonFileDialogFilter {
                            ShowExtensions = true,
                            DisplayName = filterName,
                            Extensions = { filterExts }
                        }
                    },
                IsExpandedMode = true,
                OverwritePrompt = true,
                InitialDirectory = initialPath
            }) {
                dlg.SetFileDialogPlaces();
                dlg.AddHelpButton(owner, helpTag);
                if (dlg.ShowDialog(owner.Handle) != CommonFileDialogResult.Ok)
                    return null;
                var path = dlg.FileName;
                if (defaultExt != null)
                    path = ShellHelpers.EnsureExtension(path, defaultExt);
                return path;
            }
        }

        #endregion

        #region Shell Helpers and Misc

        public static void OpenHelp(IWin32Window owner, string tag)
        {
            // The tag fills the {0} placeholder of HelpUrlFormat, and the resulting URL is opened
            // through the shell.
            OpenUrl(owner, string.Format(Settings.Instance.Basics.HelpUrlFormat, tag));
        }

        public static void OpenFile(IWin32Window owner, string path)
        {
            try
            {
                // UseShellExecute lets the shell open the file with its associated program, and
                // any failure goes to a message box instead of propagating.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo {
                    FileName = path,
                    UseShellExecute = true
                });
            }
            catch (Exception e)
            {
                MessageBox.Show(owner, "Failed to open: " + e.Message, "Filed to Open", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public static void OpenUrl(IWin32Window owner, string url)
        {
            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo {
                    FileName = url,
                    UseShellExecute = true
                });
            }
            catch (Exception e)
            {
                MessageBox.Show(owner, "Failed to open web-browser: " + e.Message, "Filed to Open Web-Browser", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public static void OpenInExplorer(IWin32Window owner, string path)
        {
            try
            {
                // Explorer's /select opens the containing folder with the item highlighted; the
                // quotes keep paths with spaces together.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo {
                    FileName = "explorer.exe",
                    Arguments = "/select, \"" + path + "\""
                });
            }
            catch (Exception e)
            {
                MessageBox.Show(owner, "Failed to open in Explorer: " + e.Message, "Filed to Open", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion
    }
}
