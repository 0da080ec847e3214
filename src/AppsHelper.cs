/*
 * Launches one of two external programs on design files, with executable paths from
 * Settings.Instance.Basics that are read again at every call, so a changed setting applies on the
 * next open. The installed checks only test that the executable file exists. Both open methods go
 * through Open, which builds one command line from all the files and turns a failed start into an
 * error dialog.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace BravoRa
{
    /// <summary>
    /// Opens designs in the two external pattern programs, at the paths basic.json gives.
    /// </summary>
    class AppsHelper
    {
        public static AppsHelper Instance { get; } = new AppsHelper();

        public bool IsPSDesignerInstalled
        {
            get { return File.Exists(Settings.Instance.Basics.PSDExePath); }
        }

        public bool IsPSPremiumInstalled
        {
            get { return File.Exists(Settings.Instance.Basics.PSPExePath); }
        }

        public void OpenInPsd(IWin32Window owner, string file)
        {
            Open(owner, Settings.Instance.Basics.PSDExePath, new[] { file });
        }

        public void OpenInPsp(IWin32Window owner, IEnumerable<string> files)
        {
            Open(owner, Settings.Instance.Basics.PSPExePath, files);
        }

        private static void Open(IWin32Window owner, string exePath, IEnumerable<string> files)
        {
            try
            {
                Process.Start(new ProcessStartInfo {
                    FileName = exePath,
                    Arguments = string.Join(" ", files.Select(f => "\"" + f + "\"")),
                    UseShellExecute = false
                });
            }
            catch (Exception e)
            {
                ShellApiHelpers.ShowErrorDialog(owner, "Unable to open in " + Path.GetFileNameWithoutExtension(exePath), e);
            }
        }
    }
}
