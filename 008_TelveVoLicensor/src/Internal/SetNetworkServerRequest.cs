/*
 * A request that, when run, hands a network server choice to the server connection manager: a use
 * flag, a host and a port. Its factories receive the manager through a MEF import.
 */
#nullable enable

using System.ComponentModel.Composition;
using System.Runtime.InteropServices;

using TelveVo.Licensor.Internal.API;

namespace TelveVo.Licensor.Internal
{
	internal class SetNetworkServerRequest : Request, ISetNetworkServerRequest
	{
		private IServerConnectionManager _serverConnectionManager;
		private bool _useNetworkServer;
		private string _serverHost;
		private int _serverPort;

		/// <summary>
		/// The manager is fixed at construction. The three properties start as false, null and 0
		/// until the caller sets them.
		/// </summary>
		public SetNetworkServerRequest(IServerConnectionManager serverConnectionManager)
		{
			_serverConnectionManager = serverConnectionManager;
		}

		public virtual bool UseNetworkServer
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get => _useNetworkServer;
			[param: MarshalAs(UnmanagedType.U1)]
			set => _useNetworkServer = value;
		}

		public virtual string ServerHost
		{
			get => _serverHost;
			set => _serverHost = value;
		}

		public virtual int ServerPort
		{
			get => _serverPort;
			set => _serverPort = value;
		}

		protected override void DoRequest()
		{
			// Uses the property values present at run time. SetLicenseServer raises the pending
			// change flag only for values that differ, and it clears the connection attempt and
			// error state.
			_serverConnectionManager.SetLicenseServer(_useNetworkServer, _serverHost, _serverPort);
		}
	}

	internal class SetNetworkServerRequestFactoryBase
	{
		/// <summary>
		/// Takes the manager as an argument. The exported factory uses the parameterless overload
		/// below, which takes the imported field instead.
		/// </summary>
		protected SetNetworkServerRequest CreateSetNetworkServerRequest(IServerConnectionManager serverConnectionManager) =>
			new SetNetworkServerRequest(serverConnectionManager);
	}

	internal class SetNetworkServerRequestFactoryWithManager : SetNetworkServerRequestFactoryBase
	{
		[Import(typeof(IServerConnectionManager))]
		private IServerConnectionManager _serverConnectionManager;

		protected SetNetworkServerRequest CreateSetNetworkServerRequest() =>
			new SetNetworkServerRequest(_serverConnectionManager);
	}

	[Export(typeof(IFactory<ISetNetworkServerRequest>))]
	internal class SetNetworkServerRequestFactory : SetNetworkServerRequestFactoryWithManager, IFactory<ISetNetworkServerRequest>
	{
		/// <summary>
		/// Every call returns a new request, so property values are never shared between callers.
		/// </summary>
		public virtual ISetNetworkServerRequest CreateInstance() => CreateSetNetworkServerRequest();
	}
}
