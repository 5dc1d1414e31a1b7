/*
 * Renews a license through the native license API using a challenge-response exchange. DoRequest
 * sends the input computerId= followed by this computer's id part for the handle set through
 * Handle, between the base class's SetChallenge and ReadResponse. A LicenseServerException is
 * swallowed while the renewal service's grace period has not expired, and rethrown once it has.
 */
using TelveVo.Licensor.Internal.API;
using System.ComponentModel.Composition;

namespace TelveVo.Licensor.Internal
{
	internal class UpdateLicenseRequest : ChallengeResponseRequest, IUpdateLicenseRequest
	{
		private IComputerIdFactory _computerIdFactory;

		private INativeLicenseApi _nativeLicenseApi;

		private IRenewalService _renewalService;

		private uint _handle;

		public UpdateLicenseRequest(IComputerIdFactory computerIdFactory, INativeLicenseApi nativeLicenseApi, IRenewalService renewalService)
		{
			_computerIdFactory = computerIdFactory;
			_nativeLicenseApi = nativeLicenseApi;
			_renewalService = renewalService;
		}

		public virtual uint Handle
		{
			get { return _handle; }
			set { _handle = value; }
		}

		protected override void DoRequest()
		{
			try
			{
				NativeChallengeResponse challengeResponse = new NativeChallengeResponse();
				NativeServerData features = new NativeServerData();
				string deviceId = _computerIdFactory.ThisComputer.IdPart;
				string encodedFeatures = "computerId=";
				string val = encodedFeatures + deviceId;
				features.Input = val;
				SetChallenge(ref challengeResponse);
				_nativeLicenseApi.RenewLicense(_handle, ref challengeResponse, ref features, false);
				ReadResponse(ref challengeResponse);
			}
			catch (LicenseServerException)
			{
				// Inside the grace period a server failure ends the request quietly, without
				// reading a response.
				if (_renewalService.HasGracePeriodExpired)
				{
					throw;
				}
			}
		}
	}
}
