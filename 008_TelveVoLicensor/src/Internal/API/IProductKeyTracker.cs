/*
 * Declares the members for tracking active product keys: an event for a newly set active key, a
 * method that reports one, a method that copies the active entries into a list the caller
 * supplies, and a method that takes server data for a feature.
 */
namespace TelveVo.Licensor.Internal.API
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    internal interface IProductKeyTracker
    {
        event EventHandler<ActiveProductKeySetEventArgs> ActiveProductKeySet;
        /// <summary>
        /// isNetworkActivation is marshalled as a one-byte value, so a native caller passes a
        /// single byte for it.
        /// </summary>
        void NotifyActiveProductKeySet(
            string featureName,
            string featureVersion,
            string productName,
            string activeKey,
            [MarshalAs(UnmanagedType.U1)]bool isNetworkActivation);
        int CopyActiveProductKeysTo(IList<IActiveProductEntry> destination);
        void ProcessServerData(string featureName, string featureVersion, string serverData);
    }
}
