/*
 * Holds four strings describing a license server: host name, IP address, product and version.
 * Initialize sets them all at once, and an exported factory creates empty instances for MEF
 * consumers.
 */
#nullable enable

using System.ComponentModel.Composition;

using TelveVo.Licensor.Internal.API;

namespace TelveVo.Licensor
{
	internal class ServerInfo : IServerInfoImpl
	{
		private string _hostName;
		private string _ipAddress;
		private string _serverProduct;
		private string _serverVersion;

		/// <summary>
		/// Until this runs, every property returns null. Calling it again overwrites all four
		/// values.
		/// </summary>
		public virtual void Initialize(string hostName, string ipAddress, string serverProduct,
			string serverVersion)
		{
			_hostName = hostName;
			_ipAddress = ipAddress;
			_serverProduct = serverProduct;
			_serverVersion = serverVersion;
		}

		public virtual string HostName => _hostName;

		public virtual string IpAddress => _ipAddress;

		public virtual string ServerProduct => _serverProduct;

		public virtual string ServerVersion => _serverVersion;
	}
}

namespace TelveVo.Licensor.Internal
{
	internal class ServerInfoFactoryBase
	{
		protected ServerInfo CreateServerInfo() => new ServerInfo();
	}

	[Export(typeof(IFactory<IServerInfoImpl>))]
	internal class ServerInfoFactory : ServerInfoFactoryBase, IFactory<IServerInfoImpl>
	{
		/// <summary>
		/// Each call returns a new, uninitialized instance; the caller must call Initialize before
		/// reading it.
		/// </summary>
		public virtual IServerInfoImpl CreateInstance() => new ServerInfo();
	}
}
