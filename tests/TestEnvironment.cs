using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BravoRa.Tagging;
using Microsoft.Win32;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace BravoRa.Tests
{
    /// <summary>
    /// The tests' own data folders; the registry is theirs through HOME (test.runsettings).
    /// </summary>
    static class TestEnvironment
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "bravora-tests-" + Guid.NewGuid().ToString("N"));

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
            ResetLicense();
            Storage.Load();
            HashStorage.Load();
        }

        /// <summary>
        /// A fresh trial, started today, with every format openable.
        /// </summary>
        public static void ResetLicense()
        {
            Registry.CurrentUser.DeleteSubKeyTree(LicenseVerifier.KEY_PATH, false);
            LicenseVerifier.LicenseActivate();
            Settings.Instance.OpenableFormats = Designs.Extensions.ToList();
        }

        /// <summary>
        /// The folder of the project, above the test output.
        /// </summary>
        public static string ProjectRoot
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (!Directory.Exists(Path.Combine(dir, "stubs")))
                    dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
                return dir;
            }
        }

        /// <summary>
        /// A new folder on a lowercase path, as the index needs on Linux.
        /// </summary>
        public static string NewFolder()
        {
            string path = Path.Combine(Root, Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(path);
            return path;
        }

        public static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }

        public static object Call(object target, string name, params object[] args)
        {
            return target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
        }

        /// <summary>
        /// Pumps the window messages until the condition holds, or fails after ten seconds.
        /// </summary>
        public static void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!condition())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException();
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Runs the action, clicking the button of that text in the modal dialog it opens, and
        /// then calling clicked.
        /// </summary>
        public static void Answer(string buttonText, Action action, Action clicked = null)
        {
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    Button button = Application.OpenForms.Cast<Form>().Where(f => f.Modal).SelectMany(f => Controls(f))
                        .OfType<Button>().FirstOrDefault(b => b.Text == buttonText);
                    if (button != null)
                    {
                        timer.Stop();
                        button.PerformClick();
                        clicked?.Invoke();
                    }
                };
                timer.Start();
                action();
            }
        }

        private static IEnumerable<Control> Controls(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandchild in Controls(child))
                    yield return grandchild;
            }
        }

        /// <summary>
        /// Runs the window test on the thread's own WinForms context, as Program does.
        /// </summary>
        public static void UseWindowsFormsContext()
        {
            if (!(SynchronizationContext.Current is WindowsFormsSynchronizationContext))
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        }
    }
}
