/*
 * Contract for choosing between an internal and a network license store, tracking the last network
 * access result, and holding server settings. SetLicenseServer takes the same use flag, host and
 * port that ServerSettings stores as fields.
 */
namespace TelveVo.Licensor.Internal.API
{
    using System.Runtime.InteropServices;

    internal interface IServerConnectionManager
    {
        [return: MarshalAs(UnmanagedType.U1)]
        bool TryUseInternalLicenseStore();

        [return: MarshalAs(UnmanagedType.U1)]
        bool TryUseNetworkLicenseStore([MarshalAs(UnmanagedType.U1)]bool ignoreErrors);
        NetworkServerStatus GetServerStatus();
        void ResetNetworkStatus();
        void SetLastNetworkAccessStatus([MarshalAs(UnmanagedType.U1)]bool succeeded);
        void SetLicenseServer(
            [MarshalAs(UnmanagedType.U1)]bool useLicenseServer,
            string serverHost,
            int serverPort);
        [return: MarshalAs(UnmanagedType.U1)]
        bool GetAndClearChangePending();

        /// <summary>
        /// Both the getter result and the setter value of UseLocalStore are marshalled as single
        /// bytes.
        /// </summary>
        bool UseLocalStore { [return:MarshalAs(UnmanagedType.U1)]get; [param:MarshalAs(UnmanagedType.U1)]set; }
        /// <summary>
        /// ServerSettings is a struct, so this getter returns a copy. Changing a field of that copy
        /// leaves the stored settings unchanged unless the copy is assigned back.
        /// </summary>
        ServerSettings Settings { get; set; }
    }
}
