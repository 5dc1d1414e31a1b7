/*
 * Renews every held license handle, then retries the licenses queued for reacquisition, and
 * records each LicenseException as a DelinquentHandle instead of stopping. Renewal walks
 * IHandleStore.Handles and calls the native RenewLicense for each entry. Reacquisition drains
 * IPendingReacquireQueue, runs a new request-license request for each entry and hands the new
 * handle to the license object. Entries that still fail are put back on the queue together at the
 * end. Callers read the failures from DelinquentHandles after the request has run.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Permissions;
using System.Security.Principal;
using TelveVo.Licensor.Internal.API;
using TelveVo.Licensor.Utility;

namespace TelveVo.Licensor.Internal {
	internal class UpdateLicensesRequest : Request, IUpdateLicensesRequest {
		private IComputerIdFactory _computerIdFactory;
		private IHandleStore _handleStore;
		private INativeLicenseApi _nativeLicenseApi;
		private IPendingReacquireQueue _pendingReacquireQueue;
		private IServerConnectionManager _serverConnectionManager;
		private IFactory<IReleaseLicenseRequest> _releaseLicenseRequestFactory;
		private IFactory<IRequestLicenseRequest> _requestLicenseRequestFactory;
		/// <summary>
		/// DoRequest adds to this list in both phases and nothing in this class clears it, so it
		/// holds every failure from every run of this instance.
		/// </summary>
		private readonly List<DelinquentHandle> _delinquentHandles = new List<DelinquentHandle>();

		public UpdateLicensesRequest( IComputerIdFactory computerIdFactory, IHandleStore handleStore, INativeLicenseApi nativeLicenseApi, IPendingReacquireQueue pendingReacquireQueue, IServerConnectionManager serverConnectionManager, IFactory<IReleaseLicenseRequest> releaseLicenseRequestFactory, IFactory<IRequestLicenseRequest> requestLicenseRequestFactory ) {
			// constructed is set only after every field is assigned. If anything throws first, the
			// finally disposes the half-built request and the exception still propagates.
			bool constructed = false;
			try {
				_computerIdFactory = computerIdFactory;
				_handleStore = handleStore;
				_nativeLicenseApi = nativeLicenseApi;
				_pendingReacquireQueue = pendingReacquireQueue;
				_serverConnectionManager = serverConnectionManager;
				_releaseLicenseRequestFactory = releaseLicenseRequestFactory;
				_requestLicenseRequestFactory = requestLicenseRequestFactory;
				constructed = true;
			}
			finally {
				if ( !constructed ) {
					Dispose( true );
				}
			}
		}

		public virtual IList<DelinquentHandle> DelinquentHandles {
			get {
				return _delinquentHandles;
			}
		}

		protected override void DoRequest() {
			_serverConnectionManager.TryUseNetworkLicenseStore(false);

			//Renew each held license
			Dictionary<string, string> a_Map = new Dictionary<string, string>();
			string text = _computerIdFactory.ThisComputer.IdPart;

			a_Map[ "machineId" ] = text;
			// machineId is the only map entry, and the encoded string becomes the input for every
			// renewal below.
			string input = new SfntStringFilter().EncodeStringMap(a_Map);
			NativeServerData a_ServerData = new NativeServerData();
			a_ServerData.Input = input;
			// The same server data goes by reference to each call, so whatever one call leaves in
			// it is what the next handle sends. Only LicenseException is caught; any other
			// exception ends the request.
			foreach ( HandleEntry current in _handleStore.Handles ) {
				try {
					NativeChallengeResponse responseData = new NativeChallengeResponse();
					_nativeLicenseApi.RenewLicense( current.Handle, ref responseData, ref a_ServerData, false );
				}
				catch ( LicenseException delinquentReason ) {
					DelinquentHandle item = new DelinquentHandle();
					item.Handle = current.Handle;
					item.FeatureName = current.FeatureName;
					item.FeatureVersion = current.FeatureVersion;
					item.UpdateError = delinquentReason;
					_delinquentHandles.Add( item );
				}
			}

			//Reaquire all pending reaquire licenses
			int a_ActiveCount = 0;
			List<PendingReacquireLicense> list = new List<PendingReacquireLicense>();
			list.AddRange( _pendingReacquireQueue.RemovePendingReacquireLicenses() );
			while ( list.Count > a_ActiveCount ) {
				PendingReacquireLicense pendingReacquireLicense = list[ list.Count - a_ActiveCount - 1 ];
				try {
					IRequestLicenseRequest request = _requestLicenseRequestFactory.CreateInstance();
					request.NetworkServerMode = NetworkServerMode.Default;
					request.FeatureName = pendingReacquireLicense.FeatureName;
					request.FeatureVersion = pendingReacquireLicense.FeatureVersion;
					request.BackgroundLicenseInstance = null;
					request.Execute();
					// Execute keeps a failure on the request instead of throwing it.
					if ( request.GetException() != null ) {
						throw request.GetException();
					}
					ILicenseImpl license = pendingReacquireLicense.License;
					uint handle = request.Handle;
					if ( !license.UpdateHandle( handle ) ) {
						//If the license did not take the new handle, release it
						IReleaseLicenseRequest request2 = _releaseLicenseRequestFactory.CreateInstance();
						request2.LicenseHandle = request.Handle;
						request2.Execute();
					}
					// The entry is removed whether or not the license took the new handle; either
					// way it counts as reacquired.
					list.RemoveAt(list.Count - a_ActiveCount - 1);
				}
				catch ( LicenseException updateError ) {
					DelinquentHandle item2 = new DelinquentHandle();
					// Records the handle the license object reports, not one from the request.
					item2.Handle = pendingReacquireLicense.License.Handle;
					item2.FeatureName = pendingReacquireLicense.FeatureName;
					item2.FeatureVersion = pendingReacquireLicense.FeatureVersion;
					item2.UpdateError = updateError;
					_delinquentHandles.Add( item2 );
					a_ActiveCount++;
				}
			}
			
			// Nothing goes back on the queue when every entry succeeded.
			if (a_ActiveCount > 0) {
				_pendingReacquireQueue.AddPendingReacquireLicenses(list);
			}

		}
	}
}
