using System;
using System.Globalization;
using System.Net;
using Microsoft.Win32;

namespace BravoRa
{
    /// <summary>
    /// The licence state, kept in this version's registry key: the first start, which begins a
    /// trial of TRIAL_DAYS days, the licence key and the status that the licence server granted
    /// for it.
    /// </summary>
    static class LicenseVerifier
    {
        public const string KEY_PATH = @"Software\" + Settings.APPDIR_NAME;
        const int TRIAL_DAYS = 30;
        const string DATE_FORMAT = "yyyy-MM-dd";
        const string FIRST_START = "FirstStart";
        const string LICENSE_KEY = "LicenseKey";
        const string LICENSE_STATUS = "LicenseStatus";

        /// <summary>
        /// The statuses the program knows; the server answers one of them for a key it grants.
        /// </summary>
        static readonly string[] STATUSES = {
            "Trial", "Expired", "QuiltingFullEmbroideryFull", "QuiltingFullEmbroideryTrail", "QuiltingTrailEmbroideryFull",
            "QuiltingFullEmbroideryExpired", "QuiltingExpiredEmbroideryFull"
        };

        /// <summary>
        /// Records the first start when it is absent. With a stored key, sends it to the licence
        /// server and stores the status it answers. Returns true when the server granted a status,
        /// false when it refused (the stored status is cleared), and null when there is no key or
        /// no answer (the stored status is kept, but only while a key is stored).
        /// </summary>
        public static bool? LicenseActivate()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KEY_PATH))
            {
                if (key.GetValue(FIRST_START) == null)
                    key.SetValue(FIRST_START, DateTime.Today.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));

                string licenseKey = key.GetValue(LICENSE_KEY) as string;
                if (string.IsNullOrEmpty(licenseKey))
                {
                    key.DeleteValue(LICENSE_STATUS, false);
                    return null;
                }

                string answer = null;
                try
                {
                    using (WebClient client = new WebClient())
                    {
                        client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                        answer = client.UploadString(Settings.Instance.Basics.LicenseUrl, "key=" + Uri.EscapeDataString(licenseKey)).Trim();
                    }
                }
                catch (WebException e) when (e.Response is HttpWebResponse)
                {
                    // The server answered with an error status: a refusal.
                }
                catch (WebException)
                {
                    return null;
                }

                if (Array.IndexOf(STATUSES, answer) < 0)
                {
                    key.DeleteValue(LICENSE_STATUS, false);
                    return false;
                }
                key.SetValue(LICENSE_STATUS, answer);
                return true;
            }
        }

        /// <summary>
        /// The days left of the trial, counted from the first start: 0 to TRIAL_DAYS, and 0 when no
        /// first start can be read.
        /// </summary>
        public static int GetDaysRemain()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KEY_PATH))
            {
                if (!DateTime.TryParseExact(key?.GetValue(FIRST_START) as string, DATE_FORMAT, CultureInfo.InvariantCulture,
                        DateTimeStyles.None, out DateTime firstStart))
                    return 0;
                return Math.Max(0, Math.Min(TRIAL_DAYS, TRIAL_DAYS - (DateTime.Today - firstStart).Days));
            }
        }

        /// <summary>
        /// The status the server granted; else "Trial" while days remain; else "Expired".
        /// </summary>
        public static string CheckLicenseStatus()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KEY_PATH))
            {
                string granted = key?.GetValue(LICENSE_STATUS) as string;
                if (Array.IndexOf(STATUSES, granted) >= 0)
                    return granted;
            }
            return GetDaysRemain() > 0 ? "Trial" : "Expired";
        }

        /// <summary>
        /// Stores the key that the About window's user entered; LicenseActivate sends it.
        /// </summary>
        public static void SetLicenseKey(string licenseKey)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KEY_PATH))
                key.SetValue(LICENSE_KEY, licenseKey);
        }
    }
}
