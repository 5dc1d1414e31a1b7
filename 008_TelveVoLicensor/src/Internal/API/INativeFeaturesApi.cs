/*
 * Native feature-license calls: adding a license code, removing a feature's licenses, hashing a
 * code, reading a code's details, and deactivating by permission ticket.
 */
using System;
using System.Runtime.InteropServices;

namespace TelveVo.Licensor.Internal.API
{
	internal interface INativeFeaturesApi
	{
		[return: MarshalAs(UnmanagedType.U1)]
		bool AddFeatureLicense(string licenseCode);
		void RemoveFeatureLicenses(string featureName, string featureVersion);

		String ComputeLicenseHash(string licenseCode);
        /// <summary>
        /// Standalone and network licenses each have their own deactivation call, taking the same
        /// kind of ticket.
        /// </summary>
        NativeDeactivateResult DeactivateStandaloneLicenseByPermissionTicket(string permissionTicket);
        NativeDeactivateResult DeactivateNetworkLicenseByPermissionTicket(string permissionTicket);
		NativeLicenseCodeInfo GetLicenseCodeInfo(string licenseCode);
	}
}
