/*
 * Contract for a renewal service with start and stop control, a set of registered licensor
 * clients, and flags for connection state and grace-period expiry.
 */
namespace TelveVo.Licensor.Internal.API
{
    using System.Runtime.InteropServices;

    internal interface IRenewalService
    {
        void Start();
        void Stop();
        /// <summary>
        /// Each boolean result here crosses to native code as a single byte.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool AddLicensorClient(ILicensorClient client);
        [return: MarshalAs(UnmanagedType.U1)]
        bool RemoveLicensorClient(ILicensorClient client);
        bool IsConnectionOk { [return: MarshalAs(UnmanagedType.U1)]get; }
        bool HasGracePeriodExpired { [return: MarshalAs(UnmanagedType.U1)]get; }
    }
}
