/*
 * A store of HandleEntry records, added and removed by uint handle; UpdateLicensesRequest renews
 * every entry in Handles.
 */
using System.Collections.Generic;

namespace TelveVo.Licensor.Internal.API
{
	internal interface IHandleStore
	{
		void AddHandle(uint handle, string featureName, string featureVersion, LicenseLocations source);
		void RemoveHandle(uint handle);
		IEnumerable<HandleEntry> Handles { get; }
        /// <summary>
        /// Nullable, so the store can report that it has no entry.
        /// </summary>
        HandleEntry? SomeLicenseHandle { get; }
	}
}
