using System;
using Microsoft.Win32;

namespace SyveTia.Common.Utilities
{
    /// <summary>
    /// Facts about this machine.
    /// </summary>
    public static class SystemUtil
    {
        /// <summary>
        /// The ID registered for this machine (HKLM\SOFTWARE\SyveTia, MachineID), or null where none is.
        /// </summary>
        public static string MachineID
        {
            get
            {
                using (RegistryKey syveTiaKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\SyveTia"))
                {
                    return syveTiaKey == null ? null : syveTiaKey.GetValue("MachineID") as string;
                }
            }
        }

        /// <summary>
        /// A new unique ID.
        /// </summary>
        public static string GenerateID()
        {
            return Guid.NewGuid().ToString("B").ToUpperInvariant();
        }
    }
}
