/*
 * P/Invoke declarations for the Windows service control manager, which the installer uses to open
 * the manager, create, open, start, stop and delete services, and close handles. CharSet.Unicode
 * sends strings as UTF-16 to match the W entry points.
 */
using System;
using System.Runtime.InteropServices;

namespace VcLicenseServerAccess
{
    /// <summary>
    /// Service handles are pointer-sized and IntPtr.Zero means failure; every other call returns its
    /// Win32 result as int.
    /// </summary>
    internal static class Advapi32
    {
        [DllImport("Advapi32.dll", CharSet=CharSet.Unicode)]
        public static extern IntPtr OpenSCManagerW(string lpMachineName, string lpDatabaseName, int dwDesiredAccess);

        /// <summary>
        /// lpDependencies must be a list of names each ending in a NUL, with one more NUL at the
        /// end; null means the service has no dependencies.
        /// </summary>
        [DllImport("Advapi32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr CreateServiceW(IntPtr hSCManager, string lpServiceName, string lpDisplayName, int dwDesiredAccess,
            int dwServiceType, int dwStartType, int dwErrorControl, string lpBinaryPathName, string lpLoadOrderGroup,
            IntPtr lpdwTagId, string lpDependencies, string lpServiceStartName, string lpPassword);

        [DllImport("Advapi32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr OpenServiceW(IntPtr hSCManager, string lpServiceName, int dwDesiredAccess);

        /// <summary>
        /// Passing 0 and null starts the service with no arguments.
        /// </summary>
        [DllImport("Advapi32.dll", CharSet = CharSet.Unicode)]
        public static extern int StartServiceW(IntPtr hService, int dwNumServiceArgs, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] string[] lpServiceArgVectors);

        [DllImport("Advapi32.dll", CharSet = CharSet.Unicode)]
        public static extern int ControlService(IntPtr hService, int dwControl, ref ServiceStatus lpServiceStatus);

        [DllImport("Advapi32.dll", CharSet = CharSet.Unicode)]
        public static extern int DeleteService(IntPtr hService);

        [DllImport("Advapi32.dll", CharSet = CharSet.Unicode)]
        public static extern int CloseServiceHandle(IntPtr hSCObject);

        /// <summary>
        /// Mirrors the native SERVICE_STATUS layout of seven 32-bit fields in this order, so
        /// ControlService can fill it through the ref parameter. The fields are private and the
        /// struct has no members that read them.
        /// </summary>
        public struct ServiceStatus
        {
            private int dwServiceType;
            private int dwCurrentState;
            private int dwControlsAccepted;
            private int dwWin32ExitCode;
            private int dwServiceSpecificExitCode;
            private int dwCheckPoint;
            private int dwWaitHint;
        }
    }
}
