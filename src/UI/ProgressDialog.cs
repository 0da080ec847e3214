/*
 * Runs an IBatchJob on a thread-pool task once the form is shown, passing it a progress callback
 * and a token from the dialog's own CancellationTokenSource. Progress reports are queued to the UI
 * thread to update the bar and the label. Whether the job returns or throws, the dialog closes
 * with OK, so callers must read Error to tell the two apart.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using BravoRa.BatchJobs;

namespace BravoRa.UI
{
    /// <summary>
    /// Runs a job on a worker thread while it shows the job's steps; Cancel stops the job after its
    /// current step. The dialog closes when the job ends.
    /// </summary>
    internal class ProgressDialog : Form
    {
        #region Fields

        private readonly IBatchJob job;
        private readonly CancellationTokenSource cts = new CancellationTokenSource();

        private ProgressBar progressBar;
        private Label lblItem;
        private Button btnCancel;

        #endregion

        public ProgressDialog(IBatchJob job)
        {
            this.job = job;
            InitializeComponent();
            // Reported steps must stay within 0..StepsCount, or setting progressBar.Value throws
            // on the UI thread.
            progressBar.Maximum = job.StepsCount;
        }

        /// <summary>
        /// What the job threw, or null.
        /// </summary>
        public Exception Error { get; private set; }

        #region Event handlers

        private void ProgressDialog_Shown(object sender, EventArgs e)
        {
            Task.Run(() =>
            {
                try
                {
                    job.Run(ReportProgress, cts.Token);
                }
                catch (Exception ex)
                {
                    // The exception is stored rather than rethrown, so a failed job still reaches
                    // the closing step below.
                    Error = ex;
                }
                // Setting DialogResult ends the modal loop. Mono's WinForms drops a Close() that
                // comes before the dialog is active, when its owner is modal too.
                BeginInvoke(new Action(() => DialogResult = DialogResult.OK));
            });
        }

        /// <summary>
        /// Called on the worker thread. BeginInvoke returns at once, so the job never waits for the
        /// UI.
        /// </summary>
        private void ReportProgress(int step, string item)
        {
            BeginInvoke(new Action(() =>
            {
                progressBar.Value = step;
                lblItem.Text = item;
            }));
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            cts.Cancel();
            // This only requests cancellation: the dialog stays open until the job's Run returns.
            btnCancel.Enabled = false;
        }

        #endregion

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                cts.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.progressBar = new ProgressBar();
            this.lblItem = new Label();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // progressBar
            // 
            this.progressBar.Location = new Point(16, 16);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new Size(400, 23);
            this.progressBar.TabIndex = 0;
            // 
            // lblItem
            // 
            this.lblItem.AutoEllipsis = true;
            this.lblItem.Location = new Point(16, 48);
            this.lblItem.Name = "lblItem";
            this.lblItem.Size = new Size(400, 19);
            this.lblItem.TabIndex = 1;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new Point(316, 76);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(100, 32);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // ProgressDialog
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(432, 120);
            this.ControlBox = false;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lblItem);
            this.Controls.Add(this.progressBar);
            this.Font = new Font("Segoe UI", 9F);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "ProgressDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Please Wait";
            this.Shown += new EventHandler(this.ProgressDialog_Shown);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
