using System;
using System.ComponentModel.Composition;
using TelveVo.Licensor.Internal.API;

namespace TelveVo.Licensor.Internal
{
	/// <summary>
	/// Installs a borrowed license given as an offline code into the internal store.
	/// </summary>
	internal class AddBorrowedLicenseRequest : Request, IAddBorrowedLicenseRequest
	{
		private readonly INativeBorrowApi _nativeBorrowApi;
		private readonly IServerConnectionManager _serverConnectionManager;
		private string _borrowedLicenseString;
		private bool _borrowedLicenseWasAdded;

		public AddBorrowedLicenseRequest(INativeBorrowApi nativeBorrowApi, IServerConnectionManager serverConnectionManager)
		{
			_nativeBorrowApi = nativeBorrowApi;
			_serverConnectionManager = serverConnectionManager;
		}

		public virtual string BorrowedLicenseString { get => _borrowedLicenseString; set => _borrowedLicenseString = value; }

		public virtual bool BorrowedLicenseWasAdded => _borrowedLicenseWasAdded;

		/// <summary>
		/// The store switch comes first. If it fails, this throws before anything is installed, and
		/// BorrowedLicenseWasAdded keeps its earlier value.
		/// </summary>
		protected override void DoRequest()
		{
			if (!_serverConnectionManager.TryUseInternalLicenseStore())
			{
				throw new InvalidOperationException(I18n.GetString(121u));
			}
			// BorrowedLicenseString must be set before the request runs; it is passed to the
			// native call unchecked.
			_borrowedLicenseWasAdded = _nativeBorrowApi.InstallBorrowedFeatureLicenseOfflineCode(_borrowedLicenseString);
		}
	}

	[Export(typeof(IFactory<IAddBorrowedLicenseRequest>))]
	internal class AddBorrowedLicenseRequestFactory : IFactory<IAddBorrowedLicenseRequest>
	{
		[Import] private INativeBorrowApi _nativeBorrowApi;
		[Import] private IServerConnectionManager _serverConnectionManager;

		/// <summary>
		/// Each call returns a new request, and all of them share the services MEF imported into
		/// this factory.
		/// </summary>
		public virtual IAddBorrowedLicenseRequest CreateInstance() => new AddBorrowedLicenseRequest(_nativeBorrowApi, _serverConnectionManager);
	}
}
