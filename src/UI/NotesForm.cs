/*
 * Edits one StorageItem's notes in a modal window titled with the file's name without its
 * extension. OK copies the text back to the item and calls NotifyChanged on the shared Storage
 * instance, while Cancel leaves the item unchanged.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using BravoRa.Tagging;

namespace BravoRa.UI
{
    /// <summary>
    /// Edits a design's notes; OK stores them.
    /// </summary>
    internal class NotesForm : Form
    {
        #region Fields

        private readonly StorageItem item;

        private TextBox tbNotes;
        private Button btnOK;
        private Button btnCancel;

        #endregion

        public NotesForm(StorageItem item, string filename)
        {
            this.item = item;
            InitializeComponent();
            Text = "Notes: " + Path.GetFileNameWithoutExtension(filename);
            // Must come after InitializeComponent, which creates tbNotes.
            tbNotes.Text = item.Notes;
        }

        #region Event handlers

        private void btnOK_Click(object sender, EventArgs e)
        {
            item.Notes = tbNotes.Text;
            Storage.Instance.NotifyChanged();
        }

        #endregion

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.tbNotes = new TextBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // tbNotes
            // 
            this.tbNotes.AcceptsReturn = true;
            this.tbNotes.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tbNotes.Location = new Point(12, 12);
            this.tbNotes.Multiline = true;
            this.tbNotes.Name = "tbNotes";
            this.tbNotes.ScrollBars = ScrollBars.Vertical;
            this.tbNotes.Size = new Size(408, 200);
            this.tbNotes.TabIndex = 0;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(212, 222);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(100, 32);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(320, 222);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(100, 32);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // NotesForm
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(432, 266);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.tbNotes);
            this.Font = new Font("Segoe UI", 9F);
            this.MinimizeBox = false;
            this.Name = "NotesForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
