/*
 * One held license handle, with the feature name, version and location it came from.
 */
namespace TelveVo.Licensor.Internal.API
{
	internal struct HandleEntry
	{
		public uint Handle;
		public string FeatureName;
		public string FeatureVersion;
		public LicenseLocations Source;
	}
}
