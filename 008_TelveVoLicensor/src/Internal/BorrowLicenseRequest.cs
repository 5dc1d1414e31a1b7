using System;
using System.ComponentModel.Composition;
using TelveVo.Licensor.Internal.API;

namespace TelveVo.Licensor.Internal
{
	/// <summary>
	/// Borrows a held network license from the license server for the requested days.
	/// </summary>
	internal class BorrowLicenseRequest : Request, IBorrowLicenseRequest
	{
		private readonly INativeBorrowApi _nativeBorrowApi;
		private readonly IServerConnectionManager _serverConnectionManager;
		private ILicenseInfo _licenseInfo;
		private int _requestedDuration;

		public BorrowLicenseRequest(INativeBorrowApi nativeBorrowApi, IServerConnectionManager serverConnectionManager)
		{
			_nativeBorrowApi = nativeBorrowApi;
			_serverConnectionManager = serverConnectionManager;
		}

		public virtual ILicenseInfo LicenseInfo { get => _licenseInfo; set => _licenseInfo = value; }

		public virtual int RequestedDuration { get => _requestedDuration; set => _requestedDuration = value; }

		/// <summary>
		/// The network store must be usable before the native borrow. Otherwise this throws and the
		/// server is never asked.
		/// </summary>
		protected override void DoRequest()
		{
			if (!_serverConnectionManager.TryUseNetworkLicenseStore(true))
			{
				throw new InvalidOperationException(I18n.GetString(120u));
			}
			// LicenseInfo must be set first, or reading FeatureName throws. RequestedDuration is
			// passed to the native call without a range check.
			_nativeBorrowApi.BorrowFeatureLicenseOnline(_licenseInfo.FeatureName, _licenseInfo.FeatureVersion, _requestedDuration);
		}
	}

	[Export(typeof(IFactory<IBorrowLicenseRequest>))]
	internal class BorrowLicenseRequestFactory : IFactory<IBorrowLicenseRequest>
	{
		[Import] private INativeBorrowApi _nativeBorrowApi;
		[Import] private IServerConnectionManager _serverConnectionManager;

		public virtual IBorrowLicenseRequest CreateInstance() => new BorrowLicenseRequest(_nativeBorrowApi, _serverConnectionManager);
	}
}
