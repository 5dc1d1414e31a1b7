/*
 * A callback that clients implement for feature operations: a yes/no query, then start and done
 * notifications, each naming the feature name, version and operation.
 */
using System;
using System.Runtime.InteropServices;

namespace TelveVo.Licensor.Internal.API
{
	internal interface ILicenseClient
	{
		/// <summary>
		/// The answer crosses interop as a single-byte bool.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		bool QueryOperation(String featureName, String featureVersion, LicenseOperation operation);
		void DoOperation(String featureName, String featureVersion, LicenseOperation operation);
		void OperationDone(String featureName, String featureVersion, LicenseOperation operation);
	}
}
