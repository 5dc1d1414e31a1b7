using System;
using System.Runtime.InteropServices;

namespace TelveVo.Licensor.Internal.API
{
	/// <summary>
	/// Clients are registered per feature name and version, and are unregistered with the same
	/// name, version and client. The overloads that take no feature apply to all clients regardless
	/// of feature. Start and Complete notifications bracket an operation, matching the
	/// OperationStarting and OperationCompleted events. QueryOperation's bool crosses interop as
	/// one byte.
	/// </summary>
	internal interface IClientManager
	{
		/// <summary>
		/// Registers a client.
		/// </summary>
		void RegisterClient(string featureName, string featureVersion, ILicenseClient client);

		/// <summary>
		/// Unregisters a client.
		/// </summary>
		void UnregisterClient(string featureName, string featureVersion, ILicenseClient client);

		/// <summary>
		/// Queries all clients if a certain operation for a feature is legal (can be
		/// performed) at the moment.
		/// </summary>
		/// <returns>true, if all clients allow the operation.</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		bool QueryOperation(string featureName, string featureVersion, LicenseOperation operation);

		/// <summary>
		/// Notifies all clients that an operation for a specific feature is starting.
		/// </summary>
		void NotifyOperationStart(string featureName, string featureVersion, LicenseOperation operation);

		/// <summary>
		/// Notifies all clients that an operation is starting.
		/// </summary>
		void NotifyOperationStart(LicenseOperation operation);

		/// <summary>
		/// Notifies all clients that an operation for a specific feature is complete.
		/// </summary>
		void NotifyOperationComplete(string featureName, string featureVersion, LicenseOperation operation);

		/// <summary>
		/// Notifies all clients that an operation is complete.
		/// </summary>
		void NotifyOperationComplete(LicenseOperation operation);

		/// <summary>
		/// An event that is raised just before an operation starts.
		/// </summary>
		event EventHandler<OperationEventArgs> OperationStarting;

		/// <summary>
		/// An event that is raised just after an operation has ended.
		/// </summary>
		event EventHandler<OperationEventArgs> OperationCompleted;
	}
}
