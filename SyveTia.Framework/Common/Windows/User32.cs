using System;
using System.Runtime.InteropServices;

namespace SyveTia.Common.Windows
{
    /// <summary>
    /// Calls into Windows' user32.dll.
    /// </summary>
    public static class User32
    {
        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
