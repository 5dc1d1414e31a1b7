/*
 * A request that takes a borrowed license string and reports whether it was added, as a bool
 * marshalled as one byte.
 */
using System;
using System.Runtime.InteropServices;

namespace TelveVo.Licensor.Internal.API
{
	internal interface IAddBorrowedLicenseRequest : IRequest
	{
		bool BorrowedLicenseWasAdded { [return: MarshalAs(UnmanagedType.U1)] get; }
		String BorrowedLicenseString { get; set; }
	}
}
