/*
 * A request that reports, for a feature name and version, the location its held license came from.
 */
namespace TelveVo.Licensor.Internal.API
{
	internal interface IGetHeldFeatureSourceRequest : IRequest
	{
		LicenseLocations SourceLocation { get; }
		string FeatureName { get; set; }
		string FeatureVersion { get; set; }
	}
}
