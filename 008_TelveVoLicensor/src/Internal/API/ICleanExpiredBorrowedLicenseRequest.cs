/*
 * A request that names the license whose expired borrowed copies get cleaned.
 */
namespace TelveVo.Licensor.Internal.API
{
	internal interface ICleanExpiredBorrowedLicenseRequest : IRequest
	{
		ILicenseInfo LicenseInfo { get; set; }
	}
}
