/*
 * Wraps advapi32 service control manager functions as instance methods. Most pass their arguments
 * straight through and return the raw handle or success flag, so callers check for IntPtr.Zero or
 * false and close each handle from OpenSCManager, OpenService or CreateService with
 * CloseServiceHandle. ChangeServiceFailureActions instead builds a SERVICE_FAILURE_ACTIONS record
 * whose action array lives in unmanaged memory only while the native call runs.
 */
using System;
using System.Runtime.InteropServices;

namespace GarbeLio.WinApi
{
    /// <summary>
    /// The advapi32 service control manager calls that WindowsServices makes (Windows only). Each
    /// failure leaves its code for Marshal.GetLastWin32Error.
    /// </summary>
    internal class ServiceNativeMethods
    {
        private const int SERVICE_CONFIG_FAILURE_ACTIONS = 2;
        private const int SC_ACTION_RESTART = 1;
        /// <summary>
        /// The delay is in milliseconds and the reset period below is in seconds: 60 * 1000 is one
        /// minute, and 24 * 60 * 60 = 86400 is one day.
        /// </summary>
        private const int restartDelayMilliseconds = 60 * 1000;
        private const int resetPeriodSeconds = 24 * 60 * 60;

        /// <summary>
        /// Sequential layout keeps the fields in declared order so the struct matches the native
        /// one, two ints with no padding.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct SC_ACTION
        {
            internal int Type;
            internal int Delay;
        }

        /// <summary>
        /// Unicode CharSet marshals the two strings as UTF-16 for ChangeServiceConfig2W; they are
        /// left null here.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SERVICE_FAILURE_ACTIONS
        {
            internal int dwResetPeriod;
            internal string lpRebootMsg;
            internal string lpCommand;
            internal int cActions;
            internal IntPtr lpsaActions;
        }

        public IntPtr OpenSCManager(string machineName, string databaseName, uint desiredAccess)
        {
            return NativeOpenSCManager(machineName, databaseName, desiredAccess);
        }

        public IntPtr OpenService(IntPtr serviceControlManager, string serviceName, uint desiredAccess)
        {
            return NativeOpenService(serviceControlManager, serviceName, desiredAccess);
        }

        public IntPtr CreateService(IntPtr serviceControlManager, string serviceName, string displayName, uint desiredAccess,
            uint serviceType, uint startType, uint errorControl, string binaryPath, string loadOrderGroup, int[] tagId,
            string dependencies, string user, string password)
        {
            return NativeCreateService(serviceControlManager, serviceName, displayName, desiredAccess, serviceType, startType,
                errorControl, binaryPath, loadOrderGroup, tagId, dependencies, user, password);
        }

        public bool DeleteService(IntPtr service)
        {
            return NativeDeleteService(service);
        }

        public bool CloseServiceHandle(IntPtr handle)
        {
            return NativeCloseServiceHandle(handle);
        }

        /// <summary>
        /// Restarts the service a minute after each of its first three failures in a day.
        /// </summary>
        public bool ChangeServiceFailureActions(IntPtr service)
        {
            var action = new SC_ACTION { Type = SC_ACTION_RESTART, Delay = restartDelayMilliseconds };
            var actionSize = Marshal.SizeOf(typeof(SC_ACTION));
            const int actionCount = 3;
            // One block holds the three actions back to back: with an 8-byte SC_ACTION they sit at
            // offsets 0, 8 and 16 of 24 bytes.
            var actions = Marshal.AllocHGlobal(actionSize * actionCount);
            try
            {
                for (var i = 0; i < actionCount; i++)
                {
                    // false because the fresh block holds no earlier structure to free first.
                    Marshal.StructureToPtr(action, actions + i * actionSize, false);
                }
                var failureActions = new SERVICE_FAILURE_ACTIONS
                {
                    dwResetPeriod = resetPeriodSeconds,
                    cActions = actionCount,
                    lpsaActions = actions
                };
                // actions still points at the filled block while the call runs; its result is
                // returned unchanged.
                return NativeChangeServiceConfig2(service, SERVICE_CONFIG_FAILURE_ACTIONS, ref failureActions);
            }
            finally
            {
                // Freed in finally, so the block is released whether the call succeeds, fails or
                // throws.
                Marshal.FreeHGlobal(actions);
            }
        }

        /// <summary>
        /// The W entry points take UTF-16 strings, which CharSet.Unicode supplies.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "OpenSCManagerW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr NativeOpenSCManager(string machineName, string databaseName, uint desiredAccess);

        [DllImport("advapi32.dll", EntryPoint = "OpenServiceW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr NativeOpenService(IntPtr serviceControlManager, string serviceName, uint desiredAccess);

        /// <summary>
        /// The thirteen parameters follow the native order; a change in count or order would hand
        /// values to the wrong arguments.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "CreateServiceW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr NativeCreateService(IntPtr serviceControlManager, string serviceName, string displayName,
            uint desiredAccess, uint serviceType, uint startType, uint errorControl, string binaryPath, string loadOrderGroup,
            int[] tagId, string dependencies, string user, string password);

        /// <summary>
        /// DeleteService and CloseServiceHandle take only a handle, so they need no CharSet and no
        /// W entry point.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "DeleteService", SetLastError = true)]
        private static extern bool NativeDeleteService(IntPtr service);

        [DllImport("advapi32.dll", EntryPoint = "CloseServiceHandle", SetLastError = true)]
        private static extern bool NativeCloseServiceHandle(IntPtr handle);

        [DllImport("advapi32.dll", EntryPoint = "ChangeServiceConfig2W", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool NativeChangeServiceConfig2(IntPtr service, int infoLevel, ref SERVICE_FAILURE_ACTIONS info);
    }
}
