/*
 * The native handle lifecycle: RequestLicense returns a uint handle, and RenewLicense and
 * ReleaseLicense act on it; every call passes NativeServerData by reference.
 */
using System.Runtime.InteropServices;
using System.Security;

namespace TelveVo.Licensor.Internal.API
{
	internal interface INativeLicenseApi
	{
		uint RequestLicense(string featureName, string featureVersion, ref NativeChallengeResponse challengeResponse, ref NativeServerData serverData);
		/// <summary>
		/// UpdateLicensesRequest calls this with forceServerCall set to false and treats a
		/// LicenseException as a delinquent handle.
		/// </summary>
		void RenewLicense(uint handle, ref NativeChallengeResponse challengeResponse, ref NativeServerData serverData, [MarshalAs(UnmanagedType.U1)] bool forceServerCall);
		void ReleaseLicense(uint handle, ref NativeServerData serverData);
	}
}
