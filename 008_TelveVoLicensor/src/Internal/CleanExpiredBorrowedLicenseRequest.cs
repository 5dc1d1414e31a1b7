using System;
using System.ComponentModel.Composition;
using TelveVo.Licensor.Internal.API;

namespace TelveVo.Licensor.Internal
{
	/// <summary>
	/// Cleans a feature's expired borrowed licenses out of the internal store.
	/// </summary>
	internal class CleanExpiredBorrowedLicenseRequest : Request, ICleanExpiredBorrowedLicenseRequest
	{
		private readonly INativeBorrowApi _nativeBorrowApi;
		private readonly IServerConnectionManager _serverConnectionManager;
		private ILicenseInfo _licenseInfo;

		public CleanExpiredBorrowedLicenseRequest(INativeBorrowApi nativeBorrowApi, IServerConnectionManager serverConnectionManager)
		{
			_nativeBorrowApi = nativeBorrowApi;
			_serverConnectionManager = serverConnectionManager;
		}

		public virtual ILicenseInfo LicenseInfo { get => _licenseInfo; set => _licenseInfo = value; }

		/// <summary>
		/// Works on the internal store only. If switching to it fails, this throws before any
		/// borrowed license is touched.
		/// </summary>
		protected override void DoRequest()
		{
			if (!_serverConnectionManager.TryUseInternalLicenseStore())
			{
				throw new InvalidOperationException(I18n.GetString(121u));
			}
			// LicenseInfo must be set first, and only the named feature and version are cleaned.
			_nativeBorrowApi.CleanExpiredBorrowedFeatureLicenses(_licenseInfo.FeatureName, _licenseInfo.FeatureVersion);
		}
	}

	[Export(typeof(IFactory<ICleanExpiredBorrowedLicenseRequest>))]
	internal class CleanExpiredBorrowedLicenseRequestFactory : IFactory<ICleanExpiredBorrowedLicenseRequest>
	{
		[Import] private INativeBorrowApi _nativeBorrowApi;
		[Import] private IServerConnectionManager _serverConnectionManager;

		public virtual ICleanExpiredBorrowedLicenseRequest CreateInstance() => new CleanExpiredBorrowedLicenseRequest(_nativeBorrowApi, _serverConnectionManager);
	}
}
