/*
 * Native read-only queries. The four Get…Info calls take a feature name, a version and one or more
 * indexes, fill a caller-owned struct passed by reference, and return a bool marshalled as one
 * byte. Server info, code version and cloud id are returned directly.
 */
using System.Runtime.InteropServices;
using System.Security;

namespace TelveVo.Licensor.Internal.API
{
	internal interface INativeInfoApi
	{
		[return: MarshalAs(UnmanagedType.U1)]
		bool GetClientInfo(string featureName, string featureVersion, int clientIndex, ref NativeClientInfo clientInfo);

		[return: MarshalAs(UnmanagedType.U1)]
		bool GetFeatureSummaryInfo(string featureName, string featureVersion, int featureIndex, ref NativeFeatureSummaryInfo featureSummaryInfo);

		/// <summary>
		/// The license lookup also narrows by license hash and takes both a feature index and a
		/// license index.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		bool GetLicenseInfo(string featureName, string featureVersion, int featureIndex, string licenseHash, int licenseIndex, ref NativeLicenseInfo licenseInfo);


		[return: MarshalAs(UnmanagedType.U1)]
		bool GetBorrowedFeatureInfo(string featureName, string featureVersion, int index, ref NativeBorrowedFeatureInfo borrowedFeatureInfo);

    	NativeServerInfo GetServerInfo();

		string GetCodeVersion();
    	string GetCloudId();
	}
}
