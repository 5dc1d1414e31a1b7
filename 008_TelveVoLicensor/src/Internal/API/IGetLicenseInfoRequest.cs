/*
 * A request filtered by feature name, version, product key and locations that returns
 * ILicenseInfoImpl objects.
 */
namespace TelveVo.Licensor.Internal.API
{
	internal interface IGetLicenseInfoRequest : IRequest
	{
		string FeatureName { get; set; }
		string FeatureVersion { get; set; }
		string ProductKey { get; set; }
		LicenseLocations Locations { get; set; }

		ILicenseInfoImpl[] Licenses { get; }
	}
}
