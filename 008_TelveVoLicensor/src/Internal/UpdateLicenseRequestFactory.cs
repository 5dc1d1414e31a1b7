/*
 * MEF-exported factory that makes a new UpdateLicenseRequest on each CreateInstance call. Each
 * class in the inheritance chain adds one MEF-imported dependency: the renewal service, then the
 * native license API, then the computer id factory. CreateInstance passes the computer id factory
 * down, the next level adds the native license API, and the renewal level adds its renewal service
 * and constructs the request. The base class builds the same request from three dependencies
 * passed in explicitly.
 */
using TelveVo.Licensor.Internal.API;
using System.ComponentModel.Composition;

namespace TelveVo.Licensor.Internal
{
	class UpdateLicenseRequestFactoryBase
	{
		protected UpdateLicenseRequest CreateUpdateLicenseRequest(IComputerIdFactory computerIdFactory, INativeLicenseApi nativeLicenseApi, IRenewalService renewalService)
		{
			return new UpdateLicenseRequest(computerIdFactory, nativeLicenseApi, renewalService);
		}

		public UpdateLicenseRequestFactoryBase()
		{
		}
	}

	class UpdateLicenseRequestRenewalFactory : UpdateLicenseRequestFactoryBase
	{
		/// <summary>
		/// Private to this level, so subclasses reach it only through
		/// CreateRenewalUpdateLicenseRequest.
		/// </summary>
		[Import(typeof(IRenewalService))]
		private IRenewalService _renewalService;

		protected UpdateLicenseRequest CreateRenewalUpdateLicenseRequest(IComputerIdFactory computerIdFactory, INativeLicenseApi nativeLicenseApi)
		{
			return new UpdateLicenseRequest(computerIdFactory, nativeLicenseApi, _renewalService);
		}
	}

	class UpdateLicenseRequestLicenseApiFactory : UpdateLicenseRequestRenewalFactory
	{
		[Import(typeof(INativeLicenseApi))]
		private INativeLicenseApi _nativeLicenseApi;

		protected UpdateLicenseRequest CreateLicenseApiUpdateLicenseRequest(IComputerIdFactory computerIdFactory)
		{
			return CreateRenewalUpdateLicenseRequest(computerIdFactory, _nativeLicenseApi);
		}
	}

	class UpdateLicenseRequestComputerIdFactory : UpdateLicenseRequestLicenseApiFactory
	{
		[Import(typeof(IComputerIdFactory))]
		private IComputerIdFactory _computerIdFactory;

		protected UpdateLicenseRequest CreateComputerIdUpdateLicenseRequest()
		{
			return CreateLicenseApiUpdateLicenseRequest(_computerIdFactory);
		}
	}

	[Export(typeof(IFactory<IUpdateLicenseRequest>))]
	class UpdateLicenseRequestExportFactory : UpdateLicenseRequestComputerIdFactory, IFactory<IUpdateLicenseRequest>
	{
		public virtual IUpdateLicenseRequest CreateInstance()
		{
			return CreateComputerIdUpdateLicenseRequest();
		}
	}
}
