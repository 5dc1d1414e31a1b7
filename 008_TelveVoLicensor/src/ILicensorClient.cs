/*
 * Declares callbacks for a failed license renewal, with grace seconds left and delinquent handles,
 * or a successful one.
 */
using System.Collections.Generic;


namespace TelveVo.Licensor
{
	interface ILicensorClient
	{
		NotifyRenewalFailureResult NotifyLicenseRenewalFailed (int graceTimeSecondsLeft, IList<DelinquentHandle> delinquentHandles);

		void NotifyLicenseRenewed ();
	}
}
