/*
 * Opens the local machine's security policy in the constructor and keeps its handle in _policy
 * until Dispose closes it. AddPrivileges turns the account name into a binary SID with LookupSid,
 * then passes that SID and the right, wrapped as an LSA string, to LsaAddAccountRights. The LSA
 * calls return NTSTATUS codes, which ThrowOnFailure turns into Win32 errors.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;

namespace GarbeLio.WinApi.LocalPolicy
{
    /// <summary>
    /// The local security policy, open while this lives, for granting account rights (Windows
    /// only). Every failure throws Win32Exception.
    /// </summary>
    public class LsaWrapper : IDisposable
    {
        private const uint POLICY_CREATE_ACCOUNT = 0x00000010;
        private const uint POLICY_LOOKUP_NAMES = 0x00000800;

        private IntPtr _policy;

        public LsaWrapper()
        {
            var attributes = new LSA_OBJECT_ATTRIBUTES();
            // IntPtr.Zero as the system name opens the local policy; if the call fails the
            // constructor throws and no object is made.
            ThrowOnFailure(LsaOpenPolicy(IntPtr.Zero, ref attributes, POLICY_CREATE_ACCOUNT | POLICY_LOOKUP_NAMES, out _policy));
        }

        /// <summary>
        /// Grants the right, e.g. SeServiceLogonRight, to the account given as DOMAIN\user.
        /// </summary>
        public void AddPrivileges(string account, string right)
        {
            var rights = new[]
            {
                new LSA_UNICODE_STRING
                {
                    // Length and MaximumLength count bytes, two per UTF-16 character, and
                    // MaximumLength adds room for a terminator: SeServiceLogonRight has 19
                    // characters, giving 38 and 40.
                    Buffer = right,
                    Length = (ushort)(right.Length * 2),
                    MaximumLength = (ushort)((right.Length + 1) * 2)
                }
            };
            ThrowOnFailure(LsaAddAccountRights(_policy, LookupSid(account), rights, rights.Length));
        }

        public void Dispose()
        {
            if (_policy != IntPtr.Zero)
            {
                LsaClose(_policy);
                // Clearing the handle makes a second Dispose do nothing.
                _policy = IntPtr.Zero;
            }
        }

        /// <summary>
        /// The first call only asks for the buffer sizes.
        /// </summary>
        private static byte[] LookupSid(string account)
        {
            int sidSize = 0, domainSize = 0, use;
            // Its result is ignored: with null buffers and zero sizes it fails, but it fills
            // sidSize and domainSize with the sizes needed, so the second call gets buffers that
            // are large enough.
            LookupAccountName(null, account, null, ref sidSize, null, ref domainSize, out use);
            var sid = new byte[sidSize];
            var domain = new StringBuilder(domainSize);
            if (!LookupAccountName(null, account, sid, ref sidSize, domain, ref domainSize, out use))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            return sid;
        }

        private static void ThrowOnFailure(uint ntStatus)
        {
            // Zero is NTSTATUS success; any other status throws.
            if (ntStatus != 0)
            {
                throw new Win32Exception(LsaNtStatusToWinError(ntStatus));
            }
        }

        [DllImport("advapi32.dll")]
        private static extern uint LsaOpenPolicy(IntPtr systemName, ref LSA_OBJECT_ATTRIBUTES objectAttributes, uint desiredAccess, out IntPtr policyHandle);

        [DllImport("advapi32.dll")]
        private static extern uint LsaAddAccountRights(IntPtr policyHandle, byte[] accountSid, LSA_UNICODE_STRING[] userRights, int countOfRights);

        [DllImport("advapi32.dll")]
        private static extern uint LsaClose(IntPtr policyHandle);

        [DllImport("advapi32.dll")]
        private static extern int LsaNtStatusToWinError(uint ntStatus);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool LookupAccountName(string systemName, string accountName, byte[] sid, ref int sidSize,
            StringBuilder domainName, ref int domainSize, out int use);
    }
}
