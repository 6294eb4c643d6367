/*
 * Declares user32 imports to get a window's system menu, count its items and delete entries, plus
 * a constant and a static list.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace DrameDor
{
    public partial class Helpers
    {
        private const int RESET = 1024;

        /// <summary>
        /// A nonzero bReset restores the default system menu; zero returns a handle to the window's
        /// copy, which can then be changed.
        /// </summary>
        [DllImport("user32", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "GetSystemMenu")]
        private static extern IntPtr GetSystemMenu(IntPtr hwndEdit, int bReset);

        [DllImport("user32", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "DeleteMenu")]
        private static extern int DeleteMenu(IntPtr hMenu, int parameter1, int parameter2);

        [DllImport("user32", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "GetMenuItemCount")]
        private static extern int GetMenuItemCount(IntPtr hwndEdit);

        static ArrayList corruptModules;
    }
}
