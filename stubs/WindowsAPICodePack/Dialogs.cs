// Stand-in for the Windows API Code Pack dialogs, which no package registry here serves. It holds
// only the members that the program calls, and does their work with Windows Forms dialogs:
// - a task dialog is a modal form with its caption, instruction, text, icon and added buttons;
// - the open and save dialogs are OpenFileDialog and SaveFileDialog, the folder picker is
//   FolderBrowserDialog.
// A WinForms file dialog holds places (CustomPlaces) and one Help button (ShowHelp), so the
// places are added there and the added buttons are clicked by that Help button. A
// FolderBrowserDialog can hold neither: the folder picker shows no places and no Help button.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.WindowsAPICodePack.Dialogs.Controls;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    [Flags]
    public enum TaskDialogStandardButtons { None = 0, Ok = 1, Yes = 2, No = 4, Cancel = 8, Retry = 16, Close = 32 }

    /// <summary>
    /// None is what a task dialog closed other than by one of its buttons gives.
    /// </summary>
    public enum TaskDialogResult { None, Ok, Yes, No, Cancel, Retry, Close }

    public enum TaskDialogStandardIcon { None, Warning, Error, Information }

    public enum TaskDialogStartupLocation { CenterScreen, CenterOwner }

    public enum FileDialogAddPlaceLocation { Bottom, Top }

    public enum CommonFileDialogResult { None, Ok, Cancel }

    public class TaskDialogButton
    {
        public string Text { get; set; }

        public event EventHandler Click;

        internal void RaiseClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }
    }

    public class TaskDialog : IDisposable
    {
        private Form form;
        private TaskDialogResult result;

        public TaskDialogStartupLocation StartupLocation { get; set; }
        public string Caption { get; set; }
        public string InstructionText { get; set; }
        public string Text { get; set; }
        public TaskDialogStandardIcon Icon { get; set; }
        public IntPtr OwnerWindowHandle { get; set; }
        public List<TaskDialogButton> Controls { get; } = new List<TaskDialogButton>();

        /// <summary>
        /// Raised by F1.
        /// </summary>
        public event EventHandler HelpInvoked;

        public TaskDialogResult Show()
        {
            result = TaskDialogResult.None;
            using (form = new Form {
                Text = Caption,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                MinimizeBox = false,
                MaximizeBox = false,
                ShowInTaskbar = false,
                KeyPreview = true,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                StartPosition = StartupLocation == TaskDialogStartupLocation.CenterOwner ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen
            })
            {
                var layout = new TableLayoutPanel { AutoSize = true, ColumnCount = 2, Padding = new Padding(12) };
                Icon icon = Icon == TaskDialogStandardIcon.Error ? SystemIcons.Error
                    : Icon == TaskDialogStandardIcon.Warning ? SystemIcons.Warning
                    : Icon == TaskDialogStandardIcon.Information ? SystemIcons.Information : null;
                if (icon != null)
                    layout.Controls.Add(new PictureBox { Image = icon.ToBitmap(), SizeMode = PictureBoxSizeMode.AutoSize }, 0, 0);
                layout.Controls.Add(new Label {
                    Text = InstructionText, AutoSize = true, MaximumSize = new Size(480, 0),
                    Font = new Font(form.Font.FontFamily, 11f, FontStyle.Bold)
                }, 1, 0);
                layout.Controls.Add(new Label { Text = Text, AutoSize = true, MaximumSize = new Size(480, 0) }, 1, 1);

                var buttons = new FlowLayoutPanel { AutoSize = true, Anchor = AnchorStyles.Right };
                foreach (TaskDialogButton taskButton in Controls)
                {
                    var button = new Button { Text = taskButton.Text, AutoSize = true };
                    button.Click += (s, e) => taskButton.RaiseClick();
                    buttons.Controls.Add(button);
                }
                layout.Controls.Add(buttons, 1, 2);
                form.Controls.Add(layout);
                form.KeyDown += (s, e) => {
                    if (e.KeyCode == Keys.F1)
                    {
                        e.Handled = true;
                        HelpInvoked?.Invoke(this, EventArgs.Empty);
                    }
                };
                // Control.FromHandle finds an owner only for a handle of a WinForms control in
                // this process. Any other handle, Zero included, gives null, so WinForms makes the
                // active window the owner, whereas the Code Pack hands the raw handle to the
                // native task dialog.
                form.ShowDialog(Control.FromHandle(OwnerWindowHandle));
            }
            form = null;
            return result;
        }

        public void Close(TaskDialogResult closingResult)
        {
            result = closingResult;
            form?.Close();
        }

        /// <summary>
        /// Does nothing in this stub, whereas the Code Pack's TaskDialog releases its native dialog
        /// on Dispose.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class CommonFileDialogFilter
    {
        public string DisplayName { get; set; }
        public bool ShowExtensions { get; set; }
        public Collection<string> Extensions { get; } = new Collection<string>();

        /// <summary>
        /// The WinForms filter entry: "Name (*.ext)|*.ext".
        /// </summary>
        public override string ToString()
        {
            string patterns = string.Join(";", Extensions.Select(e => "*." + e.TrimStart('*', '.')));
            return (ShowExtensions ? DisplayName + " (" + patterns + ")" : DisplayName) + "|" + patterns;
        }
    }

    public abstract class CommonFileDialog : IDisposable
    {
        private readonly List<string> places = new List<string>();

        public string Title { get; set; }
        public string InitialDirectory { get; set; }
        public string FileName { get; private set; }
        public bool ShowPlacesList { get; set; }
        public Collection<CommonFileDialogFilter> Filters { get; } = new Collection<CommonFileDialogFilter>();
        public List<CommonFileDialogButton> Controls { get; } = new List<CommonFileDialogButton>();

        public void AddPlace(string path, FileDialogAddPlaceLocation location)
        {
            if (location == FileDialogAddPlaceLocation.Top)
                places.Insert(0, path);
            else
                places.Add(path);
        }

        public CommonFileDialogResult ShowDialog(IntPtr ownerWindowHandle)
        {
            using (CommonDialog dialog = CreateDialog())
            {
                if (dialog is FileDialog fileDialog)
                {
                    fileDialog.Title = Title;
                    fileDialog.InitialDirectory = InitialDirectory;
                    fileDialog.Filter = string.Join("|", Filters);
                    if (ShowPlacesList)
                        foreach (string place in places)
                            fileDialog.CustomPlaces.Add(place);
                    fileDialog.ShowHelp = Controls.Count > 0;
                    fileDialog.HelpRequest += (s, e) => Controls.ForEach(c => c.RaiseClick());
                }

                if (dialog.ShowDialog(Control.FromHandle(ownerWindowHandle)) != DialogResult.OK)
                    return CommonFileDialogResult.Cancel;

                // Only one path is kept. The Code Pack's open dialog also offers FileNames for a
                // multiple selection, which this stub lacks, so with Multiselect only
                // OpenFileDialog's first chosen file comes back.
                FileName = dialog is FileDialog chosen ? chosen.FileName : ((FolderBrowserDialog)dialog).SelectedPath;
                return CommonFileDialogResult.Ok;
            }
        }

        protected abstract CommonDialog CreateDialog();

        /// <summary>
        /// Does nothing in this stub, whereas the Code Pack's file dialogs release their native
        /// dialog object on Dispose.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class CommonOpenFileDialog : CommonFileDialog
    {
        public bool IsFolderPicker { get; set; }
        public bool Multiselect { get; set; }

        protected override CommonDialog CreateDialog()
        {
            if (IsFolderPicker)
                return new FolderBrowserDialog { Description = Title, ShowNewFolderButton = true, SelectedPath = InitialDirectory };
            return new OpenFileDialog { Multiselect = Multiselect };
        }
    }

    public class CommonSaveFileDialog : CommonFileDialog
    {
        /// <summary>
        /// A SaveFileDialog is always expanded; kept for the callers.
        /// </summary>
        public bool IsExpandedMode { get; set; }
        public bool OverwritePrompt { get; set; }

        protected override CommonDialog CreateDialog()
        {
            return new SaveFileDialog { OverwritePrompt = OverwritePrompt };
        }
    }
}

namespace Microsoft.WindowsAPICodePack.Dialogs.Controls
{
    public class CommonFileDialogButton
    {
        public CommonFileDialogButton(string text)
        {
            Text = text;
        }

        public string Text { get; }

        public event EventHandler Click;

        internal void RaiseClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }
    }
}
