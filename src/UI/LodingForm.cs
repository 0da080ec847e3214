/*
 * A fixed, small window without a taskbar entry; its one label fills it and centres the wait text,
 * and because the start position is Manual, the caller places it by setting Location.
 */
using System.Drawing;
using System.Windows.Forms;

namespace BravoRa.UI
{
    /// <summary>
    /// A small please-wait window, shown while a slow command runs on the UI thread.
    /// </summary>
    internal class LodingForm : Form
    {
        private Label lblPleaseWait;

        public LodingForm()
        {
            InitializeComponent();
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lblPleaseWait = new Label();
            this.SuspendLayout();
            // 
            // lblPleaseWait
            // 
            this.lblPleaseWait.Dock = DockStyle.Fill;
            this.lblPleaseWait.Name = "lblPleaseWait";
            this.lblPleaseWait.TabIndex = 0;
            this.lblPleaseWait.Text = "Please wait...";
            this.lblPleaseWait.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // LodingForm
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(200, 60);
            this.Controls.Add(this.lblPleaseWait);
            this.Font = new Font("Segoe UI", 9F);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "LodingForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "Keyword By Name";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
