/*
 * Wraps one Windows service, whose name is fixed at construction from an
 * IWindowsServiceNameProvider, and offers queries and control on it. Account and process queries
 * go through WMI (Win32_Service, Win32_Process), with the name escaped by EscapeWql and accounts
 * passed through NormalizeAccountName. Install and delete go through the Service Control Manager,
 * with native handles opened, used and closed inside each call. Start and stop use
 * ServiceController. DoesServiceExist guards IsRunning, StartService and StopService, and it also
 * drives the polling after a delete; the start, stop and delete waits share the 60 s limit.
 */
using System;
using System.Diagnostics;
using System.Management;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading;

namespace GarbeLio.WinApi
{
    public class WindowsServices
    {
        /// <summary>
        /// Rights for OpenSCManager; both calls here ask for SC_MANAGER_ALL_ACCESS.
        /// </summary>
        [Flags]
        internal enum SCM_ACCESS : uint
        {
            SC_MANAGER_CREATE_SERVICE = 0x0002,
            SC_MANAGER_CONNECT = 0x0001,
            SC_MANAGER_ENUMERATE_SERVICE = 0x0004,
            SC_MANAGER_LOCK = 0x0008,
            SC_MANAGER_QUERY_LOCK_STATUS = 0x0010,
            SC_MANAGER_MODIFY_BOOT_CONFIG = 0x0020,
            SC_MANAGER_ALL_ACCESS = 0x000F003F,

            GENERIC_READ = 0x00020014,
            GENERIC_WRITE = 0x00020000,
            GENERIC_EXECUTE = 0x00020009,
            GENERIC_ALL = 0x000F003F,
        }

        /// <summary>
        /// Rights for a service handle; OpenService and CreateService here both ask for
        /// SERVICE_ALL_ACCESS.
        /// </summary>
        [Flags]
        internal enum SERVICE_ACCESS : uint
        {
            SERVICE_QUERY_CONFIG = 0x00001,
            SERVICE_CHANGE_CONFIG = 0x00002,
            SERVICE_QUERY_STATUS = 0x00004,
            SERVICE_ENUMERATE_DEPENDENTS = 0x00008,
            SERVICE_START = 0x00010,
            SERVICE_STOP = 0x00020,
            SERVICE_PAUSE_CONTINUE = 0x00040,
            SERVICE_INTERROGATE = 0x00080,
            SERVICE_USER_DEFINED_CONTROL = 0x00100,
            SERVICE_ALL_ACCESS = 0x000F01FF,
            GENERIC_READ = 0x0002008D,
            GENERIC_WRITE = 0x00020002,
            GENERIC_EXECUTE = 0x00020170,
            ACCESS_SYSTEM_SECURITY = 0x01000000,
            DELETE = 0x00010000,
            READ_CONTROL = 0x00020000,
            WRITE_DAC = 0x00040000,
            WRITE_OWNER = 0x00080000,
        }

        /// <summary>
        /// General Windows access-right bits, plus window station and desktop rights. Several names
        /// share one value, e.g. STANDARD_RIGHTS_READ, WRITE and EXECUTE are all 0x00020000, so
        /// ToString on a value may print any of them.
        /// </summary>
        [Flags]
        internal enum ACCESS_MASK : uint
        {
            // STANDARD_RIGHTS_REQUIRED
            DELETE = 0x00010000,
            READ_CONTROL = 0x00020000,
            WRITE_DAC = 0x00040000,
            WRITE_OWNER = 0x00080000,
            SYNCHRONIZE = 0x00100000,
            STANDARD_RIGHTS_REQUIRED = 0x000F0000,

            // STANDARD_RIGHTS_READ
            STANDARD_RIGHTS_READ = 0x00020000,

            // STANDARD_RIGHTS_WRITE
            STANDARD_RIGHTS_WRITE = 0x00020000,

            // STANDARD_RIGHTS_EXECUTE
            STANDARD_RIGHTS_EXECUTE = 0x00020000,

            // STANDARD_RIGHTS_ALL
            STANDARD_RIGHTS_ALL = 0x001F0000,

            // SPECIFIC_RIGHTS_ALL
            SPECIFIC_RIGHTS_ALL = 0x0000FFFF,

            // AccessSystemSecurity
            ACCESS_SYSTEM_SECURITY = 0x01000000,

            // MaximumAllowed
            MAXIMUM_ALLOWED = 0x02000000,

            // Generic Rights
            GENERIC_READ = 0x80000000,
            GENERIC_WRITE = 0x40000000,
            GENERIC_EXECUTE = 0x20000000,
            GENERIC_ALL = 0x10000000,


            // Windows Station
            WINSTA_ENUMDESKTOPS = 0x00000001,
            WINSTA_READATTRIBUTES = 0x00000002,
            WINSTA_ACCESSCLIPBOARD = 0x00000004,
            WINSTA_CREATEDESKTOP = 0x00000008,
            WINSTA_WRITEATTRIBUTES = 0x00000010,
            WINSTA_ACCESSGLOBALATOMS = 0x00000020,
            WINSTA_EXITWINDOWS = 0x00000040,
            WINSTA_ENUMERATE = 0x00000100,
            WINSTA_READSCREEN = 0x00000200,
            WINSTA_ALL_ACCESS = 0x0000037F,

            // Desktop
            DESKTOP_READOBJECTS = 0x00000001,
            DESKTOP_CREATEWINDOW = 0x00000002,
            DESKTOP_CREATEMENU = 0x00000004,
            DESKTOP_HOOKCONTROL = 0x00000008,
            DESKTOP_JOURNALRECORD = 0x00000010,
            DESKTOP_JOURNALPLAYBACK = 0x00000020,
            DESKTOP_ENUMERATE = 0x00000040,
            DESKTOP_WRITEOBJECTS = 0x00000080,
            DESKTOP_SWITCHDESKTOP = 0x00000100,
        }

        /// <summary>
        /// Service types; CreateService uses SERVICE_WIN32_OWN_PROCESS, a service that runs in a
        /// process of its own.
        /// </summary>
        [Flags]
        internal enum SERVICE_TYPE : uint
        {
            SERVICE_KERNEL_DRIVER = 0x00000001,
            SERVICE_FILE_SYSTEM_DRIVER = 0x00000002,
            SERVICE_WIN32_OWN_PROCESS = 0x00000010,
            SERVICE_WIN32_SHARE_PROCESS = 0x00000020,
            SERVICE_INTERACTIVE_PROCESS = 0x00000100,
        }

        /// <summary>
        /// Start modes; these are plain values, not flags, so exactly one is passed, and
        /// CreateService uses SERVICE_AUTO_START.
        /// </summary>
        internal enum SERVICE_START : uint
        {
            SERVICE_BOOT_START = 0x00000000,
            SERVICE_SYSTEM_START = 0x00000001,
            SERVICE_AUTO_START = 0x00000002,
            SERVICE_DEMAND_START = 0x00000003,
            SERVICE_DISABLED = 0x00000004
        }

        /// <summary>
        /// Error control levels for a service that fails at boot; CreateService uses
        /// SERVICE_ERROR_NORMAL.
        /// </summary>
        internal enum SERVICE_ERROR
        {
            SERVICE_ERROR_IGNORE = 0x00000000,
            SERVICE_ERROR_NORMAL = 0x00000001,
            SERVICE_ERROR_SEVERE = 0x00000002,
            SERVICE_ERROR_CRITICAL = 0x00000003,
        }



        /// <summary>
        /// Each instance has its own native helper, used for every SCM call in this class.
        /// </summary>
        private readonly ServiceNativeMethods _serviceNativeMethods = new ServiceNativeMethods();
        /// <summary>
        /// unchecked is needed because 0x80070000 is above int.MaxValue; the value holds the
        /// failure bit and facility 7 (Win32).
        /// </summary>
        private const int FACILITY_WIN32 = unchecked((int) 0x80070000);

        //Error code definitions from System Error Codes (1000-1299)
        public const int ERROR_SERVICE_MARKED_FOR_DELETE = 1072;

        // How long a wait for a service's status, or for a deleted service to go, may take.
        private const int waitTimeoutMilliseconds = 60 * 1000;

        /// <summary>
        /// Backslashes are doubled before quotes are escaped; in the other order the backslash
        /// added for a quote would be doubled too. Example: O'Svc becomes O\'Svc.
        /// </summary>
        private static string EscapeWql(string value)
        {
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Get loads the object and throws a ManagementException when no service has this name.
        /// </summary>
        public string GetServicePath()
        {
            using (var service = new ManagementObject($"Win32_Service.Name='{EscapeWql(_serviceName)}'"))
            {
                service.Get();
                // PathName is the service's command line as registered.
                return (service["PathName"].ToString());
            }
        }
        public void ChangeUserWmi(string user, string password)
        {
            using (var service = new ManagementObject($"Win32_Service.Name='{EscapeWql(_serviceName)}'"))
            {
                // Win32_Service.Change takes eleven positional arguments, and a null leaves that
                // setting unchanged. Only the 7th (StartName) and 8th (StartPassword) are set
                // here.
                // A non-zero return value is the failure code, e.g. 22 for an invalid account.
                var result = service.InvokeMethod("Change", new object[] { null, null, null, null, null, null, user, password, null, null, null });
                // The result is read with Convert.ToUInt32 because WMI returns an unsigned value
                // boxed as object.
                if (Convert.ToUInt32(result) != 0)
                    throw new ApplicationException("Nie można zmienić konta usługi '" + _serviceName + "', kod: " + result);
            }
        }

        public string GetServiceStartupUserName()
        {
            // Service names are unique, so the loop returns the first and only match.
            using (var searcher = new ManagementObjectSearcher(new SelectQuery($"select name, startname, ProcessId from Win32_Service where name = '{EscapeWql(_serviceName)}'")))
            {
                foreach (ManagementObject queryObj in searcher.Get())
                {
                    // A missing startname becomes an empty string here, because
                    // NormalizeAccountName would throw on null at ToLower.
                    var startName = (queryObj["startname"] ?? "").ToString();
                    return NormalizeAccountName(startName);
                }
            }
            // No matching service gives an empty string, which is not normalized; an empty account
            // on a found service becomes UnknownUser instead.
            return "";
        }

        /// <summary>
        /// Gets Service Process User
        /// </summary>
        /// <returns></returns>
        public string GetProcessServiceUser()
        {

            // GetServicePid returns 0 when no service matched, and that pid is passed on
            // unchanged.
            var pid = GetServicePid();
            return GetProcessUser(pid);
        }

        public string GetProcessUser(long pid)
        {
            // The pid is a number, so it goes into the query without escaping.
            using (var searcher = new ManagementObjectSearcher(new SelectQuery($"select * from Win32_Process where ProcessId = '{pid}'")))
            {
                foreach (ManagementObject queryObj in searcher.Get())
                {
                    // GetOwner writes its two out parameters, User and Domain, back into this
                    // array, at index 0 and 1.
                    string[] arrArgs = { string.Empty, string.Empty };
                    queryObj.InvokeMethod("GetOwner", arrArgs);
                    return NormalizeAccountName(arrArgs[1] + @"\" + arrArgs[0]);
                }
            }
            return "";
        }
        /// <summary>
        /// Gets Service Process ID
        /// </summary>
        /// <returns></returns>
        public long GetServicePid()
        {
            using (var searcher = new ManagementObjectSearcher(new SelectQuery($"select name, startname, ProcessId from Win32_Service where name = '{EscapeWql(_serviceName)}'")))
            {
                foreach (ManagementObject queryObj in searcher.Get())
                {
                    // Convert.ToUInt32 unboxes the WMI value, and it widens to long on return.
                    return Convert.ToUInt32(queryObj["ProcessId"]);
                }
            }
            return 0;
        }

        /// <summary>
        /// Maps SYSTEM and LocalSystem, compared case-insensitively, to NT AUTHORITY\SYSTEM, and a
        /// local "." account to the machine name. For example, .\svc splits into [".", "svc"] and
        /// gives MACHINE\svc, and svc@. reversed gives the same. Every other name is returned as
        /// given, not reordered.
        /// </summary>
        public string NormalizeAccountName(string userName)
        {
            if ("SYSTEM".ToLower() == userName.ToLower())
            {
                return @"NT AUTHORITY\SYSTEM";
            }
            if ("LocalSystem".ToLower() == userName.ToLower())
            {
                return @"NT AUTHORITY\SYSTEM";
            }

            var parts = userName.Split('\\');

            if (parts.Length == 1)
            {
                parts = userName.Split('@').Reverse().ToArray();
            }
            if (parts.Length > 1 && parts[0] == ".")
            {
                // "." is the local computer, so the account is reported under its name.
                return Environment.MachineName + "\\" + parts[1];
            }
            // Both "" and a lone backslash end here: the backslash splits into two empty parts, so
            // the "." check above does not catch it.
            if (userName.Trim().Equals(@"\") || string.IsNullOrWhiteSpace(userName))
            {
                return Resources.Strings.UnknownUser;
            }
            return userName;
        }




        /// <summary>
        /// Indicates whether specified service exists.
        /// </summary>
        /// <returns><b>true</b> if service exists, <b>false</b> otherwise</returns>
        public bool DoesServiceExist()
        {
            try
            {
                // All installed services are listed on each call, and names are compared
                // upper-cased in the invariant culture, so the match ignores case.
                foreach (ServiceController controller in ServiceController.GetServices())
                {
                    if (string.Equals(
                            controller.ServiceName.ToUpper(System.Globalization.CultureInfo.InvariantCulture),
                            _serviceName.ToUpper(System.Globalization.CultureInfo.InvariantCulture)))
                    {
                        Trace.TraceInformation(_serviceName + " exists");
                        return true;
                    }
                }
                Trace.TraceInformation(_serviceName + " does not exist");
                return false;
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
                // Failures are traced and rethrown, so the callers that use this as a guard fail
                // too.
                throw;
            }
        }
        /// <summary>
        /// helper function
        /// </summary>
        /// <param name="win32ErrorCode">win32 error code value</param>
        /// <returns>hresult value</returns>
        public static int HRESULT_FROM_WIN32(int win32ErrorCode)
        {
            // Only the low 16 bits of the code are kept and combined with the facility bits; e.g.
            // 5 gives 0x80070005. Zero and negative values are returned unchanged.
            return (win32ErrorCode > 0) ? (int)((ushort)win32ErrorCode | FACILITY_WIN32) : win32ErrorCode;
        }

        /// <summary>
        /// Deletes the service, then blocks until it is no longer listed, for up to 60 s. It
        /// returns quietly when the service is not installed (1060). A deletion already pending
        /// counts as done. Every failure, and a service still listed after the wait, is rethrown
        /// as ApplicationException.
        /// </summary>
        public void DestroyService()
        {
            var hasBeenDeleted = false;
            try
            {
                // Null machine and database names open the local machine's active services
                // database.
                var serviceControlManager = _serviceNativeMethods.OpenSCManager(null, null, (uint)SCM_ACCESS.SC_MANAGER_ALL_ACCESS);

                if (serviceControlManager == IntPtr.Zero)
                {
                    var errorCode = Marshal.GetLastWin32Error();
                    Trace.TraceInformation($"OpenSCManager failed LastError: {errorCode}");
                    // ThrowExceptionForHR throws for the failure HRESULT built here, so the code
                    // after it runs only with a valid handle.
                    Marshal.ThrowExceptionForHR(
                        HRESULT_FROM_WIN32(errorCode));
                }
                var hService = IntPtr.Zero;
                try
                {
                    hService = _serviceNativeMethods.OpenService(serviceControlManager, _serviceName, (uint)SERVICE_ACCESS.SERVICE_ALL_ACCESS);
                    if (hService == IntPtr.Zero)
                    {
                        var errorCode = Marshal.GetLastWin32Error();
                        Trace.TraceInformation($"OpenService failed LastError: {errorCode}");
                        if (1060 == errorCode) //The specified service does not exist as an installed service.
                        {
                            return;
                        }
                        Marshal.ThrowExceptionForHR(
                            HRESULT_FROM_WIN32(errorCode));
                    }

                    if (
                        !_serviceNativeMethods.DeleteService(hService))
                    {
                        var errorCode = Marshal.GetLastWin32Error();
                        Trace.TraceInformation($"DeleteService failed LastError: {errorCode}");

                        if (errorCode != ERROR_SERVICE_MARKED_FOR_DELETE)
                        {
                            Trace.TraceInformation($"Skipped throwing");
                            Marshal.ThrowExceptionForHR(
                            HRESULT_FROM_WIN32(errorCode));
                        }
                    }

                    Trace.TraceInformation("Service destroyed");
                    // The wait in the finally block runs only when this flag is set; the early
                    // return for a missing service leaves it false.
                    hasBeenDeleted = true;
                }
                finally
                {
                    // Handles are closed before the wait below, because Windows removes a deleted
                    // service only after every handle to it is closed and it has stopped. The loop
                    // then polls every 100 ms, for up to 60 s.
                    if (hService != IntPtr.Zero)
                    {
                        _serviceNativeMethods.CloseServiceHandle(hService);
                        hService = IntPtr.Zero;
                    }
                    if (serviceControlManager != IntPtr.Zero)
                    {
                        _serviceNativeMethods.CloseServiceHandle(serviceControlManager);
                        serviceControlManager = IntPtr.Zero;
                    }
                    if (hasBeenDeleted)
                    {
                        int start = Environment.TickCount;
                        while (DoesServiceExist())
                        {
                            if (Environment.TickCount - start >= waitTimeoutMilliseconds)
                                throw new ApplicationException(_serviceName + " is marked for deletion");
                            Thread.Sleep(100);
                        }
                    }
                }

            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
                // Only the inner exception's message is kept in the new exception, not the inner
                // exception itself.
                throw new ApplicationException(
                    "Nie można utworzyć usługi '" + _serviceName + "' z powodu: " + e.Message + ">");
            }
        }

        public bool IsRunning
        {
            get
            {
                // A missing service is reported as not running rather than as an error.
                if (!DoesServiceExist())
                {
                    Trace.TraceError("Service not found - return false");
                    return false;
                }

                var controller = new ServiceController();
                controller.MachineName = ".";
                controller.ServiceName = _serviceName;

                try
                {
                    // StartPending counts as running here, so a service still starting is reported
                    // as running.
                    if (controller.Status == ServiceControllerStatus.StartPending ||
                        controller.Status == ServiceControllerStatus.Running)
                    {
                        return true;
                    }
                }

                catch (InvalidOperationException e)
                {
                    Trace.TraceError(e.ToString());
                }
                return false;
            }
        }

        /// <summary>
        /// Set only in the constructor and used for every WMI, SCM and ServiceController call.
        /// </summary>
        private readonly string _serviceName;

        public WindowsServices(IWindowsServiceNameProvider serviceNameProvider)
        {
            if (serviceNameProvider == null)
            {
                throw new ArgumentNullException(nameof(serviceNameProvider));
            }

            if (string.IsNullOrEmpty(serviceNameProvider.ServiceName))
            {
                // An empty name is rejected with the same exception type as null, under the name
                // ServiceName.
                throw new ArgumentNullException("ServiceName");
            }

            _serviceName = serviceNameProvider.ServiceName;
        }

        /// <summary>
        /// Installs the service as an own-process, auto-start service with normal error control.
        /// With user and password left null, the SCM runs it as LocalSystem. The name used is the
        /// one given at construction.
        /// </summary>
        public void CreateService(string displayName, string path, string dependencies, string user = null, string password = null)
        {
            try
            {
                Trace.TraceInformation($"ServiceName: ->{_serviceName}<- displayName: ->{displayName}<- path: ->{path}<-");
                var serviceControlManager = _serviceNativeMethods.OpenSCManager(null, null, (uint)SCM_ACCESS.SC_MANAGER_ALL_ACCESS);

                if (serviceControlManager == IntPtr.Zero)
                {
                    var errorCode = Marshal.GetLastWin32Error();
                    Trace.TraceInformation($"OpenSCManager failed LastError: {errorCode}");
                    Marshal.ThrowExceptionForHR(
                        HRESULT_FROM_WIN32(errorCode));
                }
                try
                {
                    var hService = _serviceNativeMethods.CreateService(
                        serviceControlManager,
                        _serviceName,
                        displayName,
                        (uint) SERVICE_ACCESS.SERVICE_ALL_ACCESS,
                        (uint) SERVICE_TYPE.SERVICE_WIN32_OWN_PROCESS,
                        (uint) SERVICE_START.SERVICE_AUTO_START,
                        (uint) SERVICE_ERROR.SERVICE_ERROR_NORMAL,
                        path
                        , null, null, dependencies,
                        user, password);


                    if (hService == IntPtr.Zero)
                    {
                        var errorCode = Marshal.GetLastWin32Error();
                        Trace.TraceInformation($"CreateService failed LastError: {errorCode}");
                        // A service still marked for deletion, e.g. one deleted while its handles
                        // were open, gets its own message instead of a generic HRESULT exception.
                        if (ERROR_SERVICE_MARKED_FOR_DELETE == errorCode)
                        {
                            throw new ApplicationException(_serviceName + " is marked for deletion");
                        }
                        Marshal.ThrowExceptionForHR(
                        HRESULT_FROM_WIN32(errorCode));
                    }

                    // Failure actions are set through the new handle before it is closed.
                    _serviceNativeMethods.ChangeServiceFailureActions(hService);

                    _serviceNativeMethods.CloseServiceHandle(hService);
                    hService = IntPtr.Zero;

                    Trace.TraceInformation("Service created");
                }
                finally
                {
                    if (serviceControlManager != IntPtr.Zero)
                    {
                        _serviceNativeMethods.CloseServiceHandle(serviceControlManager);
                        serviceControlManager = IntPtr.Zero;
                    }
                }
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
                // Unlike DestroyService, the exception is rethrown unchanged after tracing.
                throw;
            }
        }
        /// <summary>
        /// Returns quietly when the service is missing. When it is already starting, it only waits.
        /// InvalidOperationException is traced and swallowed, while a timeout from the wait reaches
        /// the caller.
        /// </summary>
        public void StartService()
        {
            if (!DoesServiceExist())
            {
                Trace.TraceInformation("Service not found - return");
                return;
            }

            var controller = new ServiceController();
            controller.MachineName = ".";
            controller.ServiceName = _serviceName;
            try
            {
                if (controller.Status != ServiceControllerStatus.Running)
                {
                    if (controller.Status != ServiceControllerStatus.StartPending)
                    {
                        Trace.TraceInformation("Starting service " + controller.ServiceName);
                        controller.Start();
                    }
                    WaitForServiceStarted(controller);
                }
            }
            catch (InvalidOperationException e)
            {
                Trace.TraceError(e.ToString());
            }           
        }
        /// <summary>
        /// Returns true when the service is stopped at the end, whether it was running or already
        /// stopped. It returns false when the service is missing or ServiceController throws
        /// InvalidOperationException; a timeout from the wait propagates.
        /// </summary>
        public bool StopService()
        {
            if (!DoesServiceExist())
            {
                Trace.TraceInformation("Service not found - return");
                return false;
            }
            var controller = new ServiceController {MachineName = ".", ServiceName = _serviceName};
            try
            {
                if (controller.Status != ServiceControllerStatus.Stopped)
                {
                    if (controller.Status != ServiceControllerStatus.StopPending)
                    {
                        Trace.TraceInformation("Stopping service " + controller.ServiceName);
                        controller.Stop();
                    }
                    WaitForServiceStopped(controller);
                }
                return true;
            }
            catch (InvalidOperationException e)
            {
                Trace.TraceError(e.ToString());
            }
            return false;
        }
        static void WaitForServiceStarted(ServiceController controller)
        {
            WaitForServiceStatus(controller, ServiceControllerStatus.StartPending,
                ServiceControllerStatus.Running);
        }
        static void WaitForServiceStopped(ServiceController controller)
        {
            WaitForServiceStatus(controller, ServiceControllerStatus.StopPending,
                ServiceControllerStatus.Stopped);
        }

        /// <summary>
        /// Loops while the status is the intermediate one and ends as soon as WaitForStatus reaches
        /// the target. Example for a stop: while StopPending, each timeout is caught and the loop
        /// repeats; once the status is Stopped, WaitForStatus returns and the loop ends.
        /// </summary>
        static void WaitForServiceStatus(ServiceController controller,
          ServiceControllerStatus intermediateStatus, ServiceControllerStatus targetStatus)
        {
            int start = Environment.TickCount;

            do
            {
                try
                {
                    // new TimeSpan(1000) is 1000 ticks, i.e. 0.1 ms, so each attempt is short and
                    // the 60 s check below bounds the total wait.
                    controller.WaitForStatus(targetStatus, new TimeSpan(1000));
                }
                catch (System.ServiceProcess.TimeoutException)
                {
                    if (Environment.TickCount - start >= waitTimeoutMilliseconds)
                    {
                        throw;
                    }
                    // A timeout while the status is neither the target nor the intermediate one,
                    // e.g. Stopped while waiting for Running, is rethrown at once instead of
                    // waiting out the 60 s.
                    if ((controller.Status != targetStatus) && (controller.Status != intermediateStatus))
                    {
                        throw;
                    }
                }
            }
            while ((controller.Status == intermediateStatus));

        }
    }
}
