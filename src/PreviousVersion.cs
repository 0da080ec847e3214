using System;
using System.IO;
using Microsoft.Win32;

namespace BravoRa
{
    /// <summary>
    /// Takes over the data of the earlier version, which kept it in a folder of the
    /// application-data folder and in a registry key under HKEY_CURRENT_USER\Software, both named
    /// as its process.
    /// </summary>
    static class PreviousVersion
    {
        const string OLD_NAME = "QuiltPatternIndexer";
        static readonly string[] JSON_FILES = { "settings.json", "storage.json", "hashCache.json" };

        static string OldDirectory
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), OLD_NAME); }
        }

        /// <summary>
        /// True when the earlier version's folder exists and this version has no settings yet.
        /// </summary>
        public static bool CheckOldVersion()
        {
            return Directory.Exists(OldDirectory) && !File.Exists(Path.Combine(Settings.GetSettingsDirectory(), JSON_FILES[0]));
        }

        public static void CopyOldJsonFiles()
        {
            foreach (string name in JSON_FILES)
            {
                string source = Path.Combine(OldDirectory, name);
                if (File.Exists(source))
                    File.Copy(source, Path.Combine(Settings.GetSettingsDirectory(), name), true);
            }
        }

        /// <summary>
        /// Copies the earlier key's values into this version's key where this key lacks them.
        /// </summary>
        public static void CopyRegistry()
        {
            using (RegistryKey oldKey = Registry.CurrentUser.OpenSubKey(@"Software\" + OLD_NAME))
            {
                if (oldKey == null)
                    return;

                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(LicenseVerifier.KEY_PATH))
                {
                    foreach (string name in oldKey.GetValueNames())
                    {
                        if (key.GetValue(name) == null)
                            key.SetValue(name, oldKey.GetValue(name), oldKey.GetValueKind(name));
                    }
                }
            }
        }
    }
}
