using System;
using System.Threading;
using BravoRa.WinApi;

namespace BravoRa
{
    /// <summary>
    /// Keeps the program to one instance: the first start holds a named mutex, and a later start
    /// asks it, by a registered window message, to come forward.
    /// </summary>
    static class RunSingle
    {
        private static readonly IntPtr HWND_BROADCAST = new IntPtr(0xFFFF);
        private static Mutex mutex;

        /// <summary>
        /// True when this process is the only instance.
        /// </summary>
        public static bool InitSingle(string name)
        {
            mutex = new Mutex(true, name, out bool createdNew);
            return createdNew;
        }

        public static void ReleaseSingle()
        {
            mutex.ReleaseMutex();
            mutex.Dispose();
            mutex = null;
        }

        /// <summary>
        /// Posts the message registered under the name to every top-level window.
        /// </summary>
        public static void BroadcastWindowsMessage(string name)
        {
            User32.PostMessage(HWND_BROADCAST, User32.RegisterWindowMessage(name), IntPtr.Zero, IntPtr.Zero);
        }
    }
}
