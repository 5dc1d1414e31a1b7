/*
 * A request keyed by feature name and version that reports the issuing server as a read-only
 * string.
 */
namespace TelveVo.Licensor.Internal.API
{
	internal interface IGetBorrowedLicenseInfoRequest : IRequest
	{
		string IssuingServer { get; }
		string FeatureVersion { get; set; }
		string FeatureName { get; set; }
	}
}
