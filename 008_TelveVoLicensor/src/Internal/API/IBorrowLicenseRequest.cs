/*
 * A request to borrow the given license for RequestedDuration, which is counted in days.
 */
namespace TelveVo.Licensor.Internal.API
{
	internal interface IBorrowLicenseRequest : IRequest
	{
		ILicenseInfo LicenseInfo { get; set; }

		/// <summary>
		/// Days
		/// </summary>
		int RequestedDuration { get; set; }
	}
}
