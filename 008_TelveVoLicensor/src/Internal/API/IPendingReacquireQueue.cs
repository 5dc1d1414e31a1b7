/*
 * A queue of licenses waiting for a new handle, each stored with its feature name and version.
 */
using System;
using System.Collections.Generic;

namespace TelveVo.Licensor.Internal.API {
	internal interface IPendingReacquireQueue {
		void AddPendingReacquireLicense(ILicenseImpl license, String featureName, String featureVersion);
		/// <summary>
		/// UpdateLicensesRequest drains the queue with this call and then, in one batch, puts back
		/// only the entries it could not reacquire.
		/// </summary>
		IEnumerable<PendingReacquireLicense> RemovePendingReacquireLicenses();
		void AddPendingReacquireLicenses(IEnumerable<PendingReacquireLicense> licenses);
	}
}
