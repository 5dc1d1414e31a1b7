using System.Collections.Generic;
using TelveVo.Licensor.Internal.API;

namespace TelveVo.Licensor.Internal
{
	/// <summary>
	/// Lists the clients holding leases on one license and counts those that borrowed it.
	/// </summary>
	internal class GetClientsRequest : Request, IGetClientsRequest
	{
		private INativeInfoApi _nativeInfoApi;
		private IFactory<IClientInfoImpl> _clientInfoImplFactory;
		private ILicenseInfo _licenseInfo;
		private IClientInfo[] _clients;
		private int _borrowedLicenses;

		public GetClientsRequest(INativeInfoApi nativeInfoApi, IFactory<IClientInfoImpl> clientInfoImplFactory)
		{
			_nativeInfoApi = nativeInfoApi;
			_clientInfoImplFactory = clientInfoImplFactory;
		}

		public virtual ILicenseInfo LicenseInfo { get => _licenseInfo; set => _licenseInfo = value; }

		public virtual IClientInfo[] Clients => _clients;

		public virtual int BorrowedLicenses => _borrowedLicenses;

		protected override void DoRequest()
		{
			var clients = new List<IClientInfo>();
			var nativeInfo = new NativeClientInfo();
			_borrowedLicenses = 0;
			// Client indexes run from 0 until the native call finds no more.
			while (_nativeInfoApi.GetClientInfo(_licenseInfo.FeatureName, _licenseInfo.FeatureVersion, clients.Count, ref nativeInfo))
			{
				var client = _clientInfoImplFactory.CreateInstance();
				client.Initialize(_licenseInfo, ref nativeInfo);
				clients.Add(client);
				if (nativeInfo.HasBorrowedLicense)
				{
					_borrowedLicenses++;
				}
			}
			_clients = clients.ToArray();
		}
	}
}
