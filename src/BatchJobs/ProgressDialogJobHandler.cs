using System.Windows.Forms;
using BravoRa.UI;

namespace BravoRa.BatchJobs
{
    static class ProgressDialogJobHandler
    {
        /// <summary>
        /// Runs the job on a worker thread under a modal progress dialog, and shows an error dialog
        /// when it fails.
        /// </summary>
        public static void RunJob(IWin32Window owner, IBatchJob job)
        {
            using (ProgressDialog dialog = new ProgressDialog(job))
            {
                dialog.ShowDialog(owner);
                if (dialog.Error != null)
                {
                    ShellApiHelpers.ShowErrorDialog(owner, "The job failed", dialog.Error);
                }
            }
        }
    }
}
