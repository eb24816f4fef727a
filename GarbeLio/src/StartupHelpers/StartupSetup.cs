using System;
using Microsoft.Win32;

namespace GarbeLio.StartupHelpers
{
    /// <summary>
    /// The current user's logon start entry for the integrator app, ZalraVo.exe in the current
    /// directory, under HKCU\Software\Microsoft\Windows\CurrentVersion\Run.
    /// </summary>
    public class StartupSetup
    {
        private const string runKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

        public void TurnOn(string name)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(runKey))
            {
                key.SetValue(name, "\"" + Environment.CurrentDirectory + @"\ZalraVo.exe" + "\"");
            }
        }

        /// <summary>
        /// A missing entry is not an error.
        /// </summary>
        public void TurnOff(string name)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(runKey))
            {
                key.DeleteValue(name, false);
            }
        }
    }
}
