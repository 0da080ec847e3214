/*
 * Shows one stored pattern file as a rendered preview, with a keyword editor, color swatches and a
 * context menu whose actions mostly go back to the main form. The constructor takes a copy of the
 * item's keywords and its saved transform. Load restores the saved window placement, renders the
 * file off the UI thread through BuildImage, then shows the bitmap, turns on keyword editing and
 * adds one clickable swatch per stitch color. Rotations and flips change both the shown bitmap and
 * the running transform field; on closing, a changed transform asks whether to save, and
 * cancelling that dialog keeps the form open.
 */
using BravoRa.Formats;
using BravoRa.Properties;
using BravoRa.Tagging;
using Microsoft.WindowsAPICodePack.Dialogs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace BravoRa.UI
{
    internal partial class PreviewForm : Form
    {
        /// <summary>
        /// Storage entry whose keywords, notes, transform and files this form reads and writes;
        /// Storage and the main form see the same object.
        /// </summary>
        private readonly StorageItem item;
        List<Color> colorList = new List<Color>();
        private readonly MainForm mainForm;

        /// <summary>
        /// Set by BuildImage on the worker thread and stays null until the render finishes, so File
        /// Information opened before then passes null.
        /// </summary>
        private IRenderable renderable = null;
        /// <summary>
        /// Null until the await in Load completes, which is what the menu handlers test to know the
        /// render is done; the same bitmap is shown by pictureBox, so changing it in place changes
        /// the display.
        /// </summary>
        private Image image = null;

        /// <summary>
        /// Keywords as they were when the form opened; Undo always goes back to this, so several
        /// confirms in a row are all reverted at once.
        /// </summary>
        private string keywordsBackup;

        /// <summary>
        /// Running orientation relative to the file's plain render; FormClosing compares it with
        /// item.Transform to detect an unsaved change.
        /// </summary>
        private RotateFlipType transform;

        /// <summary>
        /// item must not be null, because its keywords are read before the controls exist.
        /// </summary>
        public PreviewForm(string filename, MainForm mainForm, StorageItem item)
        {
            this.mainForm = mainForm;
            this.item = item;
            FileName = filename;
            keywordsBackup = item.KeywordsString;

            InitializeComponent();
            // Window title and print job name both get the bare file name, e.g. "rose.pes" gives
            // "rose".
            printDocument.DocumentName = Text = Path.GetFileNameWithoutExtension(filename);
            BackColor = Settings.Instance.Basics.PreviewBackColor;
            // The stored numeric transform is read as a RotateFlipType; BuildImage applies it so
            // the preview opens in the saved orientation.
            transform = (RotateFlipType) item.Transform;
            tbKeywords.Text = item.KeywordsString;

            // Any failure while getting the icon is swallowed and the form keeps its current icon.
            try
            {
                // Get all Icons properly
                string location = Assembly.GetEntryAssembly()?.Location;
                if (location != null)
                {
                    Icon = System.Drawing.Icon.ExtractAssociatedIcon(location);
                }
            }
            catch
            {
                // ignored
            }

            // Each Open-in item is enabled only if its application is reported installed, checked
            // once when the form is built.
            miOpenInPsd.Enabled = AppsHelper.Instance.IsPSDesignerInstalled;
            miOpenInPsp.Enabled = AppsHelper.Instance.IsPSPremiumInstalled;
        }

        /// <summary>
        /// As an async void handler it lets the form stay responsive while the render runs and
        /// "Please wait..." is shown.
        /// </summary>
        private async void PreviewForm_Load(object sender, EventArgs e)
        {
            // Restores the values FormClosing saved.
            WindowState = Properties.Settings.Default.PreviewFormWindowState;
            Location = Properties.Settings.Default.PreviewFormLocation;
            Size = Properties.Settings.Default.PreviewFormSize;

            //check that we are on a screen
            List<Screen> screenOrder = Screen.AllScreens.OrderBy(x => x.WorkingArea.X).ToList();
            bool isOnScreen = false;

            // Only X is tested: the window counts as on screen when its left edge lies inside the
            // horizontal span of any working area; Y is handled separately.
            foreach (var screen in screenOrder.Where(screen =>
                Location.X >= (screen.WorkingArea.X) && Location.X <= (screen.WorkingArea.Right)))
            {
                isOnScreen = true;
            }

            //Make sure the bar is on screen the top of the window is visible
            if (Location.Y < 0)
            {
                // Only a negative top is clamped to 0, so the title bar stays reachable.
                Location = new Point(Location.X, 0);
            }

            //Else move it to the middle of the current screen
            if (!isOnScreen)
            {
                // Centres using the primary working area's width and height, e.g. 1920x1040 with a
                // 600x580 window gives (660, 230).
                int x = (Screen.PrimaryScreen.WorkingArea.Width - Size.Width) / 2;
                int y = (Screen.PrimaryScreen.WorkingArea.Height - Size.Height) / 2;
                Location = new Point(x, y);
            }

            // BuildImage runs on the thread pool; the await resumes on the UI thread, so the lines
            // below may touch controls, and renderable is set by then.
            image = await Task.Run(BuildImage);
            pictureBox.Image = image;
            lblPleaseWait.Visible = false;
            // Keyword editing stays disabled, as set in the designer, until the image is ready.
            lblHint.Enabled = tbKeywords.Enabled = true;
            Invalidate();

            colorList = StitchColor.GetColors(renderable);

            // Clear form before updating color inofrmation
            pnColor.Controls.Clear();
            // i is the 1-based number shown on each swatch; x1 is its left edge, adding a 5 px gap
            // and then the 60 px label width, so swatches start at 5, 70, 135 and so on.
            int i = 1;
            int x1 = 0;
            foreach (Color color in colorList)
            {
                x1 += 5;
                // Tag holds "name,hex", which both the tooltip and the click-to-copy use.
                Label lbl = new Label
                {
                    Text = i.ToString(),
                    Name = "PnColor_" + i.ToString(),
                    Size = new Size(60, 36),
                    BackColor = color,
                    Location = new Point(x1, 0),
                    ForeColor = StitchColor.InvertColor(color),
                    Tag = color.Name + "," + StitchColor.HexConverter(color),
                    TextAlign = ContentAlignment.MiddleCenter
                };
                lbl.Click += Lbl_click;
                toolTip.SetToolTip(lbl, lbl.Tag.ToString());
                pnColor.Controls.Add(lbl);
                x1 += lbl.Width;
                i++;
            }

            // The swatch row is hidden when there are zero or one colors.
            pnColor.Visible = colorList.Count > 1;
        }

        private void Lbl_click(object sender, EventArgs e)
        {
            // Puts the swatch's "name,hex" text on the clipboard.
            Clipboard.SetDataObject(((Label)sender).Tag);
        }

        /// <summary>
        /// Runs on a worker thread, so it must not touch controls; it reads transform, which is why
        /// transform commands wait for image.
        /// </summary>
        private Image BuildImage()
        {
            // Sets renderable as a side effect; an exception from opening the file reaches the
            // await in Load.
            this.renderable = FormatSelector.OpenFile(FileName);
            int size = Settings.Instance.Basics.PreviewImageSize;
            // 32 bits, as RealtimeThumbnail, which says why.
            Bitmap bitmap = new Bitmap(size, size, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                using (Brush brush = new SolidBrush(Settings.Instance.Basics.PreviewBackColor))
                {
                    renderable.Render(g, size, brush, Settings.Instance.Basics.PreviewForeColor);
                }
            }

            // Applies the saved transform in place to the already drawn square bitmap.
            bitmap.RotateFlipDrawn(transform);

            return bitmap;
        }

        public string FileName { get; }

        private void PreviewForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // When maximized or minimized, RestoreBounds supplies the normal bounds, so the next
            // Load restores a normal-sized window.
            Properties.Settings.Default.PreviewFormWindowState = WindowState;

            if (WindowState == FormWindowState.Normal)
            {
                Properties.Settings.Default.PreviewFormLocation = Location;
                Properties.Settings.Default.PreviewFormSize = Size;
            }
            else
            {
                Properties.Settings.Default.PreviewFormLocation = RestoreBounds.Location;
                Properties.Settings.Default.PreviewFormSize = RestoreBounds.Size;
            }

            Properties.Settings.Default.Save();

            // Asks only when the transform differs from the stored one: Yes hands saving to the
            // main form, No drops it, and any other result cancels closing and returns before
            // OnPreviewFormClosed, so the form stays open.
            if (transform != (RotateFlipType) item.Transform)
            {
                var result = ShellApiHelpers.ShowYesNoDialog(this, "Changes", "You did changes to the image transform. Would you like to save them?", FileName, TaskDialogStandardIcon.Information, null);
                switch (result)
                {
                    case TaskDialogResult.No:
                        break;
                    case TaskDialogResult.Yes:
                        mainForm.ApplyTransform(item, FileName, transform);
                        break;
                    default:
                        e.Cancel = true;
                        return;
                }
            }

            // Reached on every path that lets the form close.
            mainForm.OnPreviewFormClosed(this);
        }

        private void MiCopyTo_Click(object sender, EventArgs e)
        {
            mainForm.RunCopyTo(FileName);
        }

        /// <summary>
        /// Writes the box text to the item as typed (the box forces lowercase), notifies Storage
        /// and shows a one-second balloon with the keywords.
        /// </summary>
        private void ApplyChanges()
        {
            item.KeywordsString = tbKeywords.Text;
            Storage.Instance.NotifyChanged();
            toolTipBalloon.ToolTipTitle = @"Changes Applied";
            toolTipBalloon.Show("", btnConfirm, 0, 0);
            // With the 34x29 button the balloon points at (17, 14).
            toolTipBalloon.Show(tbKeywords.Text, btnConfirm, btnConfirm.Width / 2, btnConfirm.Height / 2, 1000);
            mainForm.OnPossibleKeywordChange();
        }

        private void BtnConfirm_Click(object sender, EventArgs e)
        {
            ApplyChanges();
        }

        private void TbKeywords_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // SuppressKeyPress keeps Enter from reaching the text box, so applying does not
                // also act as a key press there.
                e.Handled = true;
                e.SuppressKeyPress = true;
                ApplyChanges();
            }
        }

        private void MiFavorites_Click(object sender, EventArgs e)
        {
            mainForm.ToggleFavorites(item);
        }

        private void ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Label is recomputed each time the menu opens, so it matches the current favorite
            // state.
            miFavorites.Text = Storage.Instance.IsFavorite(item) ? Resources.MenuRemoveFromFavorites : Resources.MenuAddToFavorites;
        }

        private void MiShowInfo_Click(object sender, EventArgs e)
        {
            mainForm.ShowPatternInfo(this, renderable, FileName);
        }

        private void BtnUndo_Click(object sender, EventArgs e)
        {
            // Restores the opening keywords in both the box and the item; the balloon offsets use
            // btnConfirm's size, which equals btnUndo's 34x29.
            tbKeywords.Text = keywordsBackup;
            item.KeywordsString = keywordsBackup;
            Storage.Instance.NotifyChanged();
            toolTipBalloon.ToolTipTitle = @"Changes Reverted";
            toolTipBalloon.Show("", btnUndo, 0, 0);
            toolTipBalloon.Show(tbKeywords.Text, btnUndo, btnConfirm.Width / 2, btnConfirm.Height / 2, 1000);
            mainForm.OnPossibleKeywordChange();
        }

        private void MiRotateClockwise_Click(object sender, EventArgs e)
        {
            // Each rotate and flip goes through ApplyTransform, which ignores clicks before the
            // render ends.
            ApplyTransform(ThumbnailTransform.RotateCW);
        }

        private void MiRotateCounterClockwise_Click(object sender, EventArgs e)
        {
            ApplyTransform(ThumbnailTransform.RotateCCW);
        }

        private void MiFlipVertical_Click(object sender, EventArgs e)
        {
            ApplyTransform(ThumbnailTransform.FlipVertically);
        }

        private void MiFlipHorizontal_Click(object sender, EventArgs e)
        {
            ApplyTransform(ThumbnailTransform.FlipHorizontally);
        }

        private void MiCopyImage_Click(object sender, EventArgs e)
        {
            // Until the render is done there is no image (the same in the commands below).
            if (image == null)
                return;
            // Copies the displayed bitmap, including any rotations and flips.
            Clipboard.SetImage(image);
        }

        private void MiPrintImage_Click(object sender, EventArgs e)
        {
            if (image == null)
                return;
            // Prints only after OK; the dialog is bound to printDocument, so the chosen printer
            // settings apply.
            if (printDialog.ShowDialog(this) == DialogResult.OK)
            {
                printDocument.Print();
            }
        }

        private void PrintDocument_PrintPage(object sender, PrintPageEventArgs e)
        {
            // Cropping blank margins first lets the scale below use the pattern's own extent. Only
            // the print uses the cropped copy; the picture box keeps showing image.
            Image cropped = StitchColor.CropWhiteSpace(new Bitmap(image));
            // Calculate width and height to get Ratio
            float ratioX = (float)e.MarginBounds.Width / cropped.Width;
            // Example: margins 650x900 and a 400x500 crop give ratioX 1.625 and ratioY 1.8, so
            // ratio 1.625 draws 650x812.5; with OriginAtMargins, (0, 0) is the margin corner.
            float ratioY = (float)e.MarginBounds.Height / cropped.Height;
            // Use the smaller of the two ratios to ensure image fits
            float ratio = ratioX > ratioY ? ratioY : ratioX;
            // Draw the image 
            e.Graphics.DrawImage(cropped, 0, 0, cropped.Width * ratio, cropped.Height * ratio);

            // Without notes only the image is printed.
            if (string.IsNullOrWhiteSpace(item.Notes))
            {
                return;
            }

            FontConverter fontConverter = new FontConverter();
            // PrintFont is an invariant-culture font string turned into a Font, disposed after the
            // page.
            using (Font f = (Font)fontConverter.ConvertFromInvariantString(Settings.Instance.Basics.PrintFont))
            {
                // Notes start 10 units below the image; in the example above they get y 822.5 and
                // a box 77.5 high.
                float notesY = cropped.Height * ratio + 10;
                e.Graphics.DrawString(item.Notes, f, Brushes.Black, new RectangleF(0, notesY, e.MarginBounds.Width, e.MarginBounds.Height - notesY));
            }
        }

        private void MiEditNotes_Click(object sender, EventArgs e)
        {
            // Modal; notes saved there are read from item.Notes when printing.
            using (NotesForm notesForm = new NotesForm(item, FileName))
            {
                notesForm.ShowDialog(this);
            }
        }

        private void ApplyTransform(ThumbnailTransform transformation)
        {
            // While the worker renders, transform is its to read, and there is no image yet.
            if (image == null)
                return;
            // Folds the new step into the running transform but applies only that step to the
            // bitmap, which already carries the earlier ones.
            transform = TransformHelper.Transform(transform, transformation);
            image.RotateFlipDrawn(TransformHelper.ToRotateFlipType(transformation));
            // The bitmap changed in place rather than being reassigned, so the picture box must be
            // told to repaint.
            pictureBox.Invalidate();
        }

        private void MiResetTransform_Click(object sender, EventArgs e)
        {
            if (image == null)
                return;
            // Undoes the whole running transform on the bitmap, returning it to the plain render;
            // if the item had a saved transform, closing will now ask.
            image.RotateFlipDrawn(TransformHelper.Reverse(transform));
            transform = RotateFlipType.RotateNoneFlipNone;
            pictureBox.Invalidate();
        }

        private void MiOpenInPsd_Click(object sender, EventArgs e)
        {
            AppsHelper.Instance.OpenInPsd(this, FileName);
        }

        private void MiOpenInPsp_Click(object sender, EventArgs e)
        {
            // Premium takes an array of files; Designer takes one name.
            AppsHelper.Instance.OpenInPsp(this, new string[] { FileName });
        }

        private void MiKeywordByName_Click(object sender, EventArgs e)
        {
            // The loading form is centred over this one while the loop below runs on the UI
            // thread, and is closed after it.
            LodingForm loadingForm = new LodingForm();
            loadingForm.Show(this);
            int xp = Location.X + ((Width / 2) - (loadingForm.Width / 2));
            int yp = Location.Y + ((Height / 2) - (loadingForm.Height / 2));
            loadingForm.Location = new Point(xp, yp);

            foreach (var fh in item.Files)
            {
                string dir = new FileInfo(fh.Path).DirectoryName;
                string file = new FileInfo(fh.Path).Name;
                string f = Path.GetFileNameWithoutExtension(fh.Path);
                List<string> keywords = new List<string>();
                int indexOf = 0;
                int count = 0;
                bool matched = false;

                // Finds the index of the storage item holding this exact path, compared
                // case-insensitively, that has no keywords; if several match, the last one wins.
                foreach (var si in Storage.Instance.items)
                {
                    foreach (var fh0 in si.Files)
                    {
                        if (string.Equals(fh0.Path, fh.Path, StringComparison.OrdinalIgnoreCase) && si.Keywords.Count == 0)
                        {
                            indexOf = count;
                            matched = true;
                        }
                    }
                    count++;
                }

                // With no keywordless match nothing is copied for this file.
                if (matched)
                {
                    foreach (var si in Storage.Instance.items)
                    {
                        if (si.Keywords.Count > 0)
                        {
                            foreach (var fh1 in si.Files)
                            {
                                string d1 = new FileInfo(fh1.Path).DirectoryName;

                                // Four exclusive settings combinations: with IgnoreTheExtension,
                                // fh1.Filename is compared with the name without extension,
                                // otherwise the full names with extension are compared;
                                // TheDesignsToBeInTheSameFolder also requires equal directories,
                                // e.g. "rose.pes" in two folders matches only with that setting
                                // off.
                                if (Settings.Instance.IgnoreTheExtension && Settings.Instance.TheDesignsToBeInTheSameFolder && string.Equals(fh1.Filename, f, StringComparison.OrdinalIgnoreCase) && string.Equals(dir, d1, StringComparison.OrdinalIgnoreCase))
                                {
                                    keywords.AddRange(si.Keywords);
                                }
                                if (Settings.Instance.IgnoreTheExtension && !Settings.Instance.TheDesignsToBeInTheSameFolder && string.Equals(fh1.Filename, f, StringComparison.OrdinalIgnoreCase))
                                {
                                    keywords.AddRange(si.Keywords);
                                }
                                if (!Settings.Instance.IgnoreTheExtension && Settings.Instance.TheDesignsToBeInTheSameFolder && string.Equals(new FileInfo(fh1.Path).Name, file, StringComparison.OrdinalIgnoreCase) && string.Equals(dir, d1, StringComparison.OrdinalIgnoreCase))
                                {
                                    keywords.AddRange(si.Keywords);
                                }
                                if (!Settings.Instance.IgnoreTheExtension && !Settings.Instance.TheDesignsToBeInTheSameFolder && string.Equals(new FileInfo(fh1.Path).Name, file, StringComparison.OrdinalIgnoreCase))
                                {
                                    keywords.AddRange(si.Keywords);
                                }
                            }
                        }
                    }

                    // Fills the target only if it is still empty and something was found;
                    // duplicates go, e.g. rose, red, rose becomes "rose red".
                    if (Storage.Instance.items[indexOf].Keywords.Count == 0 && keywords.Count > 0)
                    {
                        keywords = keywords.Distinct().ToList();
                        // Writes the joined string, then adds each keyword to the cleared list.
                        Storage.Instance.items[indexOf].Keywords.Clear();
                        Storage.Instance.items[indexOf].KeywordsString = string.Join(" ", keywords);
                        foreach (string k in keywords)
                        {
                            Storage.Instance.items[indexOf].Keywords.Add(k);
                        }
                        Storage.Instance.NotifyChanged();
                        // The box shows the new keywords, but keywordsBackup is unchanged, so Undo
                        // returns to the opening keywords.
                        tbKeywords.Text = Storage.Instance.items[indexOf].KeywordsString;
                    }
                }
            }

            loadingForm.Close();
        }
    }
}
