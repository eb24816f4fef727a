using System;
using System.Runtime.InteropServices;

namespace GarbeLio.WinApi
{
    /// <summary>
    /// Checks a Windows account's password with LogonUser (Windows only).
    /// </summary>
    public class ImpersonationService
    {
        private const int LOGON32_LOGON_NETWORK = 3;
        private const int LOGON32_PROVIDER_DEFAULT = 0;

        /// <summary>
        /// True when Windows accepts the password; the logon is closed at once.
        /// </summary>
        public bool CanLogon(string domain, string user, string password)
        {
            IntPtr token;
            if (!LogonUser(user, domain, password, LOGON32_LOGON_NETWORK, LOGON32_PROVIDER_DEFAULT, out token))
            {
                return false;
            }
            CloseHandle(token);
            return true;
        }

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool LogonUser(string userName, string domain, string password, int logonType, int logonProvider, out IntPtr token);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);
    }
}
