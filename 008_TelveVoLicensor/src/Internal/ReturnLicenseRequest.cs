using System;
using System.ComponentModel.Composition;
using TelveVo.Licensor.Internal.API;

namespace TelveVo.Licensor.Internal
{
	/// <summary>
	/// Returns a borrowed license to the license server it came from.
	/// </summary>
	internal class ReturnLicenseRequest : Request, IReturnLicenseRequest
	{
		private readonly INativeBorrowApi _nativeBorrowApi;
		private readonly IServerConnectionManager _serverConnectionManager;
		private ILicenseInfo _licenseInfo;

		public ReturnLicenseRequest(INativeBorrowApi nativeBorrowApi, IServerConnectionManager serverConnectionManager)
		{
			_nativeBorrowApi = nativeBorrowApi;
			_serverConnectionManager = serverConnectionManager;
		}

		public virtual ILicenseInfo LicenseInfo { get => _licenseInfo; set => _licenseInfo = value; }

		/// <summary>
		/// As with borrowing, returning needs the network store. On failure this throws and nothing
		/// is returned to the server.
		/// </summary>
		protected override void DoRequest()
		{
			if (!_serverConnectionManager.TryUseNetworkLicenseStore(true))
			{
				throw new InvalidOperationException(I18n.GetString(120u));
			}
			// LicenseInfo must be set first, or reading FeatureName throws.
			_nativeBorrowApi.ReturnFeatureLicenseOnline(_licenseInfo.FeatureName, _licenseInfo.FeatureVersion);
		}
	}

	[Export(typeof(IFactory<IReturnLicenseRequest>))]
	internal class ReturnLicenseRequestFactory : IFactory<IReturnLicenseRequest>
	{
		[Import] private INativeBorrowApi _nativeBorrowApi;
		[Import] private IServerConnectionManager _serverConnectionManager;

		public virtual IReturnLicenseRequest CreateInstance() => new ReturnLicenseRequest(_nativeBorrowApi, _serverConnectionManager);
	}
}
