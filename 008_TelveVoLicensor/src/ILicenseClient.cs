/*
 * Declares per-feature callbacks, each keyed by feature name, feature version and license
 * operation.
 */
using System.Runtime.InteropServices;


namespace TelveVo.Licensor
{
	interface ILicenseClient
	{
		/// <summary>
		/// The result is marshalled as a single unmanaged byte.
		/// </summary>
		[return: MarshalAs (UnmanagedType.U1)]
		bool QueryOperation (string featureName, string featureVersion, LicenseOperation operation);
		void DoOperation (string featureName, string featureVersion, LicenseOperation operation);
		void OperationDone (string featureName, string featureVersion, LicenseOperation operation);
	}
}
