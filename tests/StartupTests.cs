/*
 * Checks the licence rules and the takeover of an earlier install, all against the registry key
 * under LicenseVerifier.KEY_PATH and the settings folder. The constructor and Dispose both reset
 * the licence, so each test starts from, and leaves behind, a fresh trial started today. SetValue
 * and SetFirstStart write registry values directly, so a test can put the licence into a state
 * before asking LicenseVerifier or Settings about it.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using BravoRa.Tagging;
using Microsoft.Win32;
using Xunit;

namespace BravoRa.Tests
{
    public class StartupTests : IDisposable
    {
        public StartupTests()
        {
            TestEnvironment.ResetLicense();
        }

        public void Dispose()
        {
            TestEnvironment.ResetLicense();
        }

        /// <summary>
        /// Creates the key if it is absent, so it works right after ResetLicense has deleted the
        /// tree.
        /// </summary>
        private static void SetValue(string name, string value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(LicenseVerifier.KEY_PATH))
                key.SetValue(name, value);
        }

        private static void SetFirstStart(int daysAgo)
        {
            // A negative daysAgo gives a date in the future; the text uses the invariant
            // yyyy-MM-dd form.
            SetValue("FirstStart", DateTime.Today.AddDays(-daysAgo).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
        }

        [Fact]
        public void TrialRunsThirtyDaysFromTheFirstStartThenExpires()
        {
            // Straight after the reset the trial is full, with 30 days left.
            Assert.Equal(30, LicenseVerifier.GetDaysRemain());
            Assert.Equal("Trial", LicenseVerifier.CheckLicenseStatus());

            SetFirstStart(10);
            // Activation runs again after the first start moves, and with a first start ten days
            // back 30 - 10 leaves 20 days.
            LicenseVerifier.LicenseActivate();
            Assert.Equal(20, LicenseVerifier.GetDaysRemain());

            // Thirty-one days back is past the 30-day trial, so no days remain and the status
            // turns Expired.
            SetFirstStart(31);
            Assert.Equal(0, LicenseVerifier.GetDaysRemain());
            Assert.Equal("Expired", LicenseVerifier.CheckLicenseStatus());

            // A first start 400 days in the future still reports 30 days, not more than a full
            // trial.
            SetFirstStart(-400);
            Assert.Equal(30, LicenseVerifier.GetDaysRemain());
        }

        /// <summary>
        /// The stand-in server refuses the key: a stored status goes. With no server, a stored
        /// status stays.
        /// </summary>
        [Fact]
        public void ActivationIsRefusedByTheLicenceServerAndKeptWithoutAnswer()
        {
            string oldUrl = Settings.Instance.Basics.LicenseUrl;
            // Binding to port 0 lets the system pick a free port, which is read and then released
            // for the stub server to take.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Settings.Instance.Basics.LicenseUrl = "http://localhost:" + port + "/activate";
            Process server = Process.Start(new ProcessStartInfo("python3",
                "\"" + Path.Combine(TestEnvironment.ProjectRoot, "stubs", "licence-server", "server.py") + "\" " + port) { UseShellExecute = false });
            try
            {
                // Polls until a TCP connection to the port succeeds, so the server is listening
                // before the first activation.
                TestEnvironment.WaitFor(() => { try { new TcpClient("localhost", port).Close(); return true; } catch (SocketException) { return false; } });
                LicenseVerifier.SetLicenseKey("ABCD-1234");
                SetValue("LicenseStatus", "QuiltingFullEmbroideryFull");
                // With the server answering, activation returns false and the stored full status
                // is dropped back to Trial.
                Assert.False(LicenseVerifier.LicenseActivate());
                Assert.Equal("Trial", LicenseVerifier.CheckLicenseStatus());

                server.Kill();
                server.WaitForExit();
                SetValue("LicenseStatus", "QuiltingFullEmbroideryFull");
                // With no server, activation returns null rather than false, and the status stored
                // before it stays as it was.
                Assert.Null(LicenseVerifier.LicenseActivate());
                Assert.Equal("QuiltingFullEmbroideryFull", LicenseVerifier.CheckLicenseStatus());
            }
            finally
            {
                // Kills the server only if it is still running, covering a failure before the kill
                // above; the licence URL is put back either way.
                if (!server.HasExited)
                    server.Kill();
                Settings.Instance.Basics.LicenseUrl = oldUrl;
            }
        }

        [Theory]
        [InlineData("Trial", ".hqv .hqf .qli .hqwa .pes .dst .pcs .jef")]
        [InlineData("Expired", "")]
        [InlineData("QuiltingFullEmbroideryExpired", ".hqv .hqf .qli .hqwa")]
        [InlineData("QuiltingExpiredEmbroideryFull", ".pes .dst .pcs .jef")]
        public void EachStatusLeavesItsFormats(string status, string formats)
        {
            // Expired comes from a first start past the trial, not from a stored status; Trial
            // needs nothing, as the constructor has already reset it.
            if (status == "Expired")
                SetFirstStart(31);
            else if (status != "Trial")
                SetValue("LicenseStatus", status);

            Settings.SetLicenseFormats();
            // Both sides are sorted, so order does not matter; RemoveEmptyEntries turns the empty
            // Expired list into no formats at all.
            Assert.Equal(formats.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).OrderBy(f => f),
                Settings.Instance.OpenableFormats.OrderBy(f => f));
        }

        [Fact]
        public void TakesOverTheEarlierVersionsDataAndRegistry()
        {
            // The earlier install's folder, given three JSON files with recognisable text.
            string oldDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "QuiltPatternIndexer");
            Directory.CreateDirectory(oldDir);
            foreach (string name in new[] { "settings.json", "storage.json", "hashCache.json" })
                File.WriteAllText(Path.Combine(oldDir, name), "old " + name);
            // With the current settings.json gone and the old folder present, CheckOldVersion
            // reports true; after the copy it reports false.
            File.Delete(Path.Combine(Settings.GetSettingsDirectory(), "settings.json"));
            using (RegistryKey oldKey = Registry.CurrentUser.CreateSubKey(@"Software\QuiltPatternIndexer"))
            {
                oldKey.SetValue("FirstStart", "2020-01-01");
                oldKey.SetValue("Favorite", "old value");
            }
            try
            {
                Assert.True(PreviousVersion.CheckOldVersion());
                PreviousVersion.CopyOldJsonFiles();
                PreviousVersion.CopyRegistry();

                Assert.Equal("old storage.json", File.ReadAllText(Path.Combine(Settings.GetSettingsDirectory(), "storage.json")));
                Assert.False(PreviousVersion.CheckOldVersion());
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(LicenseVerifier.KEY_PATH))
                {
                    Assert.Equal("old value", key.GetValue("Favorite"));
                    // Favorite is copied across, but FirstStart comes out as today rather than the
                    // old 2020-01-01.
                    Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), key.GetValue("FirstStart"));
                }
            }
            finally
            {
                Directory.Delete(oldDir, true);
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\QuiltPatternIndexer");
                // Saves the in-memory settings and stores back over the copied files, so later
                // tests do not read the old text.
                Settings.Save();
                Storage.Instance.Save();
                HashStorage.Instance.Save();
            }
        }
    }
}
