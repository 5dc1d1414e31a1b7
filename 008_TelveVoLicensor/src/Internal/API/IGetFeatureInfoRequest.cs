/*
 * A request filtered by feature name, version and LicenseLocations; the results come back as an
 * IFeatureInfo array.
 */
namespace TelveVo.Licensor.Internal.API
{
	internal interface IGetFeatureInfoRequest : IRequest
	{
		string FeatureName { get; set; }
		string FeatureVersion { get; set; }
		LicenseLocations Locations { get; set; }

		IFeatureInfo[] InfoObjects { get; }
	}
}
