/*
 * A callback told when renewal fails, with the grace seconds left and the delinquent handles, or
 * when renewal succeeds.
 */
using System.Collections.Generic;

namespace TelveVo.Licensor.Internal.API
{
	internal interface ILicensorClient
	{
		NotifyRenewalFailureResult NotifyLicenseRenewalFailed(int graceTimeSecondsLeft, IList<DelinquentHandle> delinquentHandles);
		void NotifyLicenseRenewed();
	}
}
