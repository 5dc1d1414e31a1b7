/*
 * Feature info set up by Initialize from a name, a version and four counts; AddCounts takes the
 * same four counts (total, issued, borrowed, borrowable available) without the name and version.
 */
namespace TelveVo.Licensor.Internal.API
{
	internal interface IFeatureInfoImpl : IFeatureInfo
	{
		void Initialize(string featureName, string featureVersion, int totalLicenseCount, int issuedLicenseCount, int borrowedLicenseCount, int borrowableLicensesAvailableCount);
		void AddCounts(int total, int issued, int borrowed, int borrowableAvailable);
	}
}
