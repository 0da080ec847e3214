/*
 * Declares P/Invoke bindings into user32.dll to bring a window forward, get a message identifier
 * by name, and post messages to a window.
 */
using System;
using System.Runtime.InteropServices;

namespace BravoRa.WinApi
{
    static class User32
    {
        const string LIB_NAME = "user32.dll";

        [DllImport(LIB_NAME, SetLastError = false)]
        public static extern void SwitchToThisWindow(IntPtr hwnd, bool fUnknown);

        /// <summary>
        /// Unicode marshals the name as UTF-16; the same string yields the same identifier in every
        /// process.
        /// </summary>
        [DllImport(LIB_NAME, CharSet = CharSet.Unicode)]
        public static extern uint RegisterWindowMessage(string lpString);

        /// <summary>
        /// Queues the message and returns without waiting for the window to handle it.
        /// </summary>
        [DllImport(LIB_NAME)]
        public static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);
    }
}
