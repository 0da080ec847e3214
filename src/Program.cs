/*
 * Runs the application as a single instance. A second launch broadcasts an activation message and
 * exits. The first instance installs exception dialogs, refuses to start while a process with an
 * older executable name is running, carries over data from a previous version, loads settings, and
 * checks the license. It then loads Storage and HashStorage and runs MainForm. Settings and both
 * stores are saved, and the single-instance lock is released, only after the main form has closed.
 */
using BravoRa.Properties;
using BravoRa.Tagging;
using BravoRa.UI;
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Windows.Forms;


namespace BravoRa
{
    static class Program
    {
        const string MUTEX_NAME = "DRABETIA.Single.Mutex";

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // When InitSingle reports failure, this process only sends the message and exits
            // before loading anything.
            if (!RunSingle.InitSingle(MUTEX_NAME))
            {
                RunSingle.BroadcastWindowsMessage("QPI.Message.Activate");
                return;
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            Application.ThreadException += Application_ThreadException;
            // CatchException sends UI-thread exceptions to the ThreadException handler, which
            // shows a dialog, so the application keeps running; this mode must be set before any
            // window is created.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);

            // Any running process with that name stops startup after the message box.
            Process[] outdatedApp = Process.GetProcessesByName("QuiltPatternIndexer");
            if (outdatedApp != null && outdatedApp.Length > 0)
            {
                MessageBox.Show("QPI 1.5 was already installed and is active in the background. Before begin, close it.");
                return;
            }

            if (PreviousVersion.CheckOldVersion())
            {
                PreviousVersion.CopyOldJsonFiles();
            }

            Settings.Load();

            PreviousVersion.CopyRegistry();

            // Checking license
            LicenseVerifier.LicenseActivate();
            LicenseVerifier.GetDaysRemain();
            string status = LicenseVerifier.CheckLicenseStatus();

            // For these six trial or expired statuses, the modal About form is shown and the
            // status is read again; only plain "Expired" stops startup, while the mixed expired
            // statuses continue.
            if (status == "Trial" || status == "QuiltingFullEmbroideryTrail" || status == "QuiltingTrailEmbroideryFull"
                || status == "Expired" || status == "QuiltingFullEmbroideryExpired" 
                || status == "QuiltingExpiredEmbroideryFull")
            {
                using (var form = new AboutForm(true))
                {
                    form.ShowDialog();
                }

                status = LicenseVerifier.CheckLicenseStatus();

                if (status == "Expired")
                {
                    return;
                }
            }
            
            Storage.Load();
            HashStorage.Load();

            Application.Run(new MainForm());

            Settings.Save();
            Storage.Instance.Save();
            HashStorage.Instance.Save();
            RunSingle.ReleaseSingle();
        }

        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            ShowExceptionDialog(e.Exception);
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // No dialog is shown when the runtime is already terminating.
            if (e.IsTerminating)
                return;

            var ex = e.ExceptionObject as Exception;
            if (ex != null)
                ShowExceptionDialog(ex);
        }

        private static void ShowExceptionDialog(Exception e)
        {
            // The same text, with type, message and stack trace, is shown in the dialog and, if OK
            // is chosen, copied to the clipboard; Cancel just closes it.
            var sb = new StringBuilder();
            sb.Append("Type: ").AppendLine(e.GetType().Name);
            sb.Append("Message: ").AppendLine(e.Message);
            sb.Append(e.StackTrace);

            if (MessageBox.Show(string.Format(Resources.MessageExceptionText, sb),
                    Resources.MessageExceptionTitle, MessageBoxButtons.OKCancel, MessageBoxIcon.Stop) == DialogResult.OK)
            {
                Clipboard.SetText(sb.ToString());
            }
        }
    }
}
