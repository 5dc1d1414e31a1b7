/*
 * A license object bound by Initialize to a uint handle and feature; UpdateHandle takes a new
 * handle and reports whether it was accepted, which UpdateLicensesRequest checks after a
 * reacquire.
 */
using System.Runtime.InteropServices;

namespace TelveVo.Licensor.Internal.API
{
	internal interface ILicenseImpl : ILicense
	{
		void Initialize(uint handle, string featureName, string featureVersion);
		[return: MarshalAs(UnmanagedType.U1)]
		bool UpdateHandle(uint newHandle);
	}
}
