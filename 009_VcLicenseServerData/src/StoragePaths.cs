using System;
using System.IO;

namespace VcLicenseServerData
{
    /// <summary>
    /// Names and places of the license server's files, event sources and scheduled tasks. The
    /// common data folder is the one the environment variable VCLICENSESERVER_DATA names, else a
    /// versioned folder under the machine's common application data.
    /// </summary>
    public static class StoragePaths
    {
        public const string DataFolderVariable = "VCLICENSESERVER_DATA";

        /// <summary>2.0, the version the access plug-in's ProgId ends with.</summary>
        public static Version StorageVersion { get; } = new Version(2, 0);

        public static string LicenseServerModuleName => "VcLicenseServerModule" + StorageVersion.Major;

        public static string LicenseServerManagerName => "VcLicenseServerManager" + StorageVersion.Major;

        /// <summary>The manager's files for the signed-in user.</summary>
        public static string UserDataFileFolder =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), LicenseServerManagerName);

        public static string GetCommonDataFilePath(string relativePath)
        {
            string folder = Environment.GetEnvironmentVariable(DataFolderVariable);
            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "VcLicenseServer" + StorageVersion.Major);
            }
            return Path.Combine(folder, relativePath);
        }

        /// <summary>The task's path in the Task Scheduler, in the server's own folder.</summary>
        public static string GetScheduledTaskPath(string taskName)
        {
            return $@"\VcLicenseServer{StorageVersion.Major}\{taskName}";
        }
    }
}
