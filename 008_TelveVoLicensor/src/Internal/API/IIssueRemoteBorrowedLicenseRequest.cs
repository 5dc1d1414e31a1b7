/*
 * A request that produces a borrowed-license string for another computer from a license, a number
 * of days and the target's lock code.
 */
namespace TelveVo.Licensor.Internal.API
{
	internal interface IIssueRemoteBorrowedLicenseRequest : IRequest
	{
		ILicenseInfo LicenseInfo { get; set; }
		int BorrowTimeDays { get; set; }
		string TargetComputerLockCode { get; set; }

		string RemoteBorrowedLicense { get; }
	}
}
