/*
 * The same shape for a regular license: set LicenseString, then read LicenseWasAdded back as a
 * one-byte bool.
 */
using System;
using System.Runtime.InteropServices;

namespace TelveVo.Licensor.Internal.API
{
	internal interface IAddLicenseRequest : IRequest
	{
		bool LicenseWasAdded { [return: MarshalAs(UnmanagedType.U1)] get; }
		String LicenseString { get; set; }
	}
}
