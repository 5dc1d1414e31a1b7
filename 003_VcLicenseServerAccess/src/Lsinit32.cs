/*
 * Loads lsinit32.dll from the folder of the given server executable and calls its exported
 * sntlInitNetworkSystem function once through a delegate. It frees the library again in a finally
 * block. The installer calls it before creating any service, so failures here abort the install.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

namespace VcLicenseServerAccess
{
    static class Lsinit32
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr LoadLibrary(string dllName);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        // ReSharper disable once UnusedMethodReturnValue.Local
        private static extern bool FreeLibrary(IntPtr module);

        [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
        private static extern IntPtr GetProcAddress(IntPtr module, string procName);

        /// <summary>
        /// A parameterless native function returning int. Its result is ignored by the caller
        /// below.
        /// </summary>
        private delegate int InitNetworkDelegate();

        public static void InitNetworkSystem(string serverPath)
        {
            string serverDir = Path.GetDirectoryName(serverPath);

            // For example, a server path of D:\Srv\ls.exe gives D:\Srv\lsinit32.dll.
            string systemLibPath = string.Format(@"{0}\lsinit32.dll", serverDir);
            IntPtr systemLibAddr = LoadLibrary(systemLibPath);

            try
            {
                if (systemLibAddr == IntPtr.Zero)
                {
                    throw new DllNotFoundException(string.Format("{0} not found.", systemLibPath));
                }

                // If the export is missing, GetProcAddress returns zero and
                // GetDelegateForFunctionPointer throws ArgumentNullException, which propagates
                // after the finally block runs.
                var initNetworkSystem = Marshal.GetDelegateForFunctionPointer(GetProcAddress(systemLibAddr,"sntlInitNetworkSystem"), typeof(InitNetworkDelegate));
                ((InitNetworkDelegate)initNetworkSystem)();
            }
            finally
            {
                FreeLibrary(systemLibAddr);
            }
        }
    }
}
