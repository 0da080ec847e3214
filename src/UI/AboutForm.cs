/*
 * Shows the program's version and licence status and activates a licence key typed by the user.
 * The status line is read from LicenseVerifier when the form is built and again after each
 * activation attempt, so it shows the result of that attempt. The one closing button serves as
 * both accept and cancel button, so Enter and Esc both close the form with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BravoRa.UI
{
    /// <summary>
    /// The program's name and version, the licence status and the trial days left, and the
    /// activation of a licence key.
    /// </summary>
    internal class AboutForm : Form
    {
        #region Fields

        private Label lblName;
        private Label lblVersion;
        private Label lblStatus;
        private Label lblKey;
        private TextBox tbLicenseKey;
        private Button btnActivate;
        private Label lblActivation;
        private Button btnClose;

        #endregion

        /// <summary>
        /// At start-up the closing button reads Continue.
        /// </summary>
        public AboutForm(bool atStartup)
        {
            InitializeComponent();
            lblVersion.Text = "Version " + Application.ProductVersion;
            // The form opened at start-up reads Continue, and the one opened from the menu reads
            // Close.
            btnClose.Text = atStartup ? "Continue" : "Close";
            ShowStatus();
        }

        private void ShowStatus()
        {
            // Both values are queried again on every call, so the line follows the state
            // LicenseVerifier holds now.
            lblStatus.Text = "Licence: " + LicenseVerifier.CheckLicenseStatus() + ", trial days left: " + LicenseVerifier.GetDaysRemain();
        }

        #region Event handlers

        private void tbLicenseKey_TextChanged(object sender, EventArgs e)
        {
            // A key of only spaces keeps the button disabled, which matches its disabled state in
            // the designer.
            btnActivate.Enabled = tbLicenseKey.Text.Trim().Length > 0;
        }

        private void btnActivate_Click(object sender, EventArgs e)
        {
            // The key must be stored before LicenseActivate runs.
            LicenseVerifier.SetLicenseKey(tbLicenseKey.Text.Trim());
            bool? granted = LicenseVerifier.LicenseActivate();
            // The formats follow the new licence state whatever the result, so this runs on
            // refusal and on no answer too.
            Settings.SetLicenseFormats();
            // A null result means the server gave no answer, which differs from a refusal (false).
            lblActivation.Text = granted == true ? "The licence was activated."
                : granted == false ? "The licence server refused the key."
                : "The licence server could not be reached.";
            ShowStatus();
        }

        #endregion

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lblName = new Label();
            this.lblVersion = new Label();
            this.lblStatus = new Label();
            this.lblKey = new Label();
            this.tbLicenseKey = new TextBox();
            this.btnActivate = new Button();
            this.lblActivation = new Label();
            this.btnClose = new Button();
            this.SuspendLayout();
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.Font = new Font("Segoe UI", 14F, FontStyle.Bold);
            this.lblName.Location = new Point(16, 16);
            this.lblName.Name = "lblName";
            this.lblName.TabIndex = 0;
            this.lblName.Text = "CALNELIA Design Indexer";
            // 
            // lblVersion
            // 
            this.lblVersion.AutoSize = true;
            this.lblVersion.Location = new Point(18, 52);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.TabIndex = 1;
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Location = new Point(18, 76);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.TabIndex = 2;
            // 
            // lblKey
            // 
            this.lblKey.AutoSize = true;
            this.lblKey.Location = new Point(18, 112);
            this.lblKey.Name = "lblKey";
            this.lblKey.TabIndex = 3;
            this.lblKey.Text = "Licence key:";
            // 
            // tbLicenseKey
            // 
            this.tbLicenseKey.Location = new Point(18, 132);
            this.tbLicenseKey.Name = "tbLicenseKey";
            this.tbLicenseKey.Size = new Size(290, 23);
            this.tbLicenseKey.TabIndex = 4;
            this.tbLicenseKey.TextChanged += new EventHandler(this.tbLicenseKey_TextChanged);
            // 
            // btnActivate
            // 
            this.btnActivate.Enabled = false;
            this.btnActivate.Location = new Point(316, 128);
            this.btnActivate.Name = "btnActivate";
            this.btnActivate.Size = new Size(100, 32);
            this.btnActivate.TabIndex = 5;
            this.btnActivate.Text = "Activate";
            this.btnActivate.UseVisualStyleBackColor = true;
            this.btnActivate.Click += new EventHandler(this.btnActivate_Click);
            // 
            // lblActivation
            // 
            this.lblActivation.AutoSize = true;
            this.lblActivation.Location = new Point(18, 166);
            this.lblActivation.Name = "lblActivation";
            this.lblActivation.TabIndex = 6;
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = DialogResult.OK;
            this.btnClose.Location = new Point(316, 196);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(100, 32);
            this.btnClose.TabIndex = 7;
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // AboutForm
            // 
            this.AcceptButton = this.btnClose;
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.btnClose;
            this.ClientSize = new Size(432, 244);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.lblActivation);
            this.Controls.Add(this.btnActivate);
            this.Controls.Add(this.tbLicenseKey);
            this.Controls.Add(this.lblKey);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.lblName);
            this.Font = new Font("Segoe UI", 9F);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "About CALNELIA Design Indexer";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
