/*
 * Native borrowing calls keyed by feature name and version: online borrow and return, creating and
 * installing offline codes, and cleaning up expired borrows.
 */
using System.Runtime.InteropServices;
using System.Security;

namespace TelveVo.Licensor.Internal.API
{
    internal interface INativeBorrowApi
    {
        void BorrowFeatureLicenseOnline(string featureName, string featureVersion, int durationDays);
        void ReturnFeatureLicenseOnline(string featureName, string featureVersion);
        /// <summary>
        /// Durations here are in days, and the offline code is produced for the given target
        /// computer id.
        /// </summary>
        string CreateBorrowedFeatureLicenseOfflineCode(string featureName, string featureVersion, string targetComputerId, int durationDays);
        /// <summary>
        /// Both bool results are marshalled as one byte.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool InstallBorrowedFeatureLicenseOfflineCode(string offlineCode);
        [return: MarshalAs(UnmanagedType.U1)]
        bool CleanExpiredBorrowedFeatureLicenses(string featureName, string featureVersion);
    }
}
