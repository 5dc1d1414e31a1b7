using System;
using System.ComponentModel.Composition;
using TelveVo.Licensor.Internal.API;

namespace TelveVo.Licensor.Internal
{
	/// <summary>
	/// Adds a license code to the store the session works with: the internal store of a client
	/// session, else the network license server when it can be used.
	/// </summary>
	internal class AddLicenseRequest : Request, IAddLicenseRequest
	{
		private readonly ILicenseContainer _licenseContainer;
		private readonly IServerConnectionManager _serverConnectionManager;
		private string _licenseString;
		private bool _licenseWasAdded;

		public AddLicenseRequest(ILicenseContainer licenseContainer, IServerConnectionManager serverConnectionManager)
		{
			_licenseContainer = licenseContainer;
			_serverConnectionManager = serverConnectionManager;
		}

		public virtual string LicenseString { get => _licenseString; set => _licenseString = value; }

		public virtual bool LicenseWasAdded => _licenseWasAdded;

		protected override void DoRequest()
		{
			if (_serverConnectionManager.TryUseInternalLicenseStore() || _serverConnectionManager.TryUseNetworkLicenseStore(true))
			{
				_licenseWasAdded = _licenseContainer.AddLicenseToStore(DateTime.Now, _licenseString);
			}
		}
	}

	[Export(typeof(IFactory<IAddLicenseRequest>))]
	internal class AddLicenseRequestFactory : IFactory<IAddLicenseRequest>
	{
		[Import] private ILicenseContainer _licenseContainer;
		[Import] private IServerConnectionManager _serverConnectionManager;

		public virtual IAddLicenseRequest CreateInstance() => new AddLicenseRequest(_licenseContainer, _serverConnectionManager);
	}
}
