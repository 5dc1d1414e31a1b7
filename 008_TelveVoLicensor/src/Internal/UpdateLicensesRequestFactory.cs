/*
 * Builds UpdateLicensesRequest objects through a chain of subclasses, each of which imports one
 * dependency through MEF and passes it down. CreateInstance on the exported class starts at the
 * computer-id level. Each protected method adds its own imported field and calls the method one
 * level below. The chain ends in the constructor call made at the request-license level. The
 * imported fields are set only when a MEF container composes the exported part; until then they
 * are null and would be passed to the request as null.
 */
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Permissions;
using System.Security.Principal;
using TelveVo.Licensor.Internal.API;
using TelveVo.Licensor.Utility;

namespace TelveVo.Licensor.Internal
{
    internal class UpdateLicensesRequestBaseFactory
    {
		/// <summary>
		/// Takes all seven dependencies as parameters and builds the request directly from them.
		/// </summary>
		protected UpdateLicensesRequest CreateRequest(
			IComputerIdFactory computerIdFactory,
			IHandleStore handleStore,
			INativeLicenseApi nativeLicenseApi,
			IPendingReacquireQueue pendingReacquireQueue,
			IServerConnectionManager serverConnectionManager,
			IFactory<IReleaseLicenseRequest> releaseLicenseRequestFactory,
			IFactory<IRequestLicenseRequest> requestLicenseRequestFactory
		)
		{
			return new UpdateLicensesRequest(
				computerIdFactory,
				handleStore,
				nativeLicenseApi,
				pendingReacquireQueue,
				serverConnectionManager,
				releaseLicenseRequestFactory,
				requestLicenseRequestFactory
			);
		}
    }

    internal class UpdateLicensesRequestWithRequestLicenseFactory : UpdateLicensesRequestBaseFactory
    {
        /// <summary>
        /// The explicit type names the same contract that the field's type would give by default.
        /// </summary>
        [Import(typeof(IFactory<IRequestLicenseRequest>))]
		private IFactory<IRequestLicenseRequest> _requestLicenseRequestFactory;

		/// <summary>
		/// Supplies the imported request-license factory as the last constructor argument and calls
		/// the constructor itself.
		/// </summary>
		protected UpdateLicensesRequest CreateRequestWithRequestLicenseFactory(
			IComputerIdFactory computerIdFactory,
			IHandleStore handleStore,
			INativeLicenseApi nativeLicenseApi,
			IPendingReacquireQueue pendingReacquireQueue,
			IServerConnectionManager serverConnectionManager,
			IFactory<IReleaseLicenseRequest> releaseLicenseRequestFactory
		)
		{
			return new UpdateLicensesRequest(
				computerIdFactory,
				handleStore,
				nativeLicenseApi,
				pendingReacquireQueue,
				serverConnectionManager,
				releaseLicenseRequestFactory,
				this._requestLicenseRequestFactory
			);
		}
    }

    internal class UpdateLicensesRequestWithReleaseLicenseFactory : UpdateLicensesRequestWithRequestLicenseFactory
    {
        [Import]
        private IFactory<IReleaseLicenseRequest> _releaseLicenseRequestFactory;

		protected UpdateLicensesRequest CreateRequestWithReleaseFactory(
			IComputerIdFactory computerIdFactory,
			IHandleStore handleStore,
			INativeLicenseApi nativeLicenseApi,
			IPendingReacquireQueue pendingReacquireQueue,
			IServerConnectionManager serverConnectionManager
		)
		{
			// Calls the level below so that the request-license factory is filled in as well.
			return this.CreateRequestWithRequestLicenseFactory(
				computerIdFactory,
				handleStore,
				nativeLicenseApi,
				pendingReacquireQueue,
				serverConnectionManager,
				this._releaseLicenseRequestFactory
			);
		}
    }

    internal class UpdateLicensesRequestWithServerConnectionFactory : UpdateLicensesRequestWithReleaseLicenseFactory
    {
        [Import]
        private IServerConnectionManager _serverConnectionManager;

		protected UpdateLicensesRequest CreateRequestWithServerConnection(
			IComputerIdFactory computerIdFactory,
			IHandleStore handleStore,
			INativeLicenseApi nativeLicenseApi,
			IPendingReacquireQueue pendingReacquireQueue
		)
		{
			return this.CreateRequestWithReleaseFactory(
				computerIdFactory,
				handleStore,
				nativeLicenseApi,
				pendingReacquireQueue,
				this._serverConnectionManager
			);
		}
    }

    internal class UpdateLicensesRequestWithPendingReacquireFactory : UpdateLicensesRequestWithServerConnectionFactory
    {
        [Import]
        private IPendingReacquireQueue _pendingReacquireQueue;

		protected UpdateLicensesRequest CreateRequestWithPendingQueue(
			IComputerIdFactory computerIdFactory,
			IHandleStore handleStore,
			INativeLicenseApi nativeLicenseApi
		)
		{
			// Each level from here down passes its own imported field in the position the next
			// method expects.
			return this.CreateRequestWithServerConnection(
				computerIdFactory,
				handleStore,
				nativeLicenseApi,
				this._pendingReacquireQueue
			);
		}
    }

    internal class UpdateLicensesRequestWithNativeLicenseApiFactory : UpdateLicensesRequestWithPendingReacquireFactory
    {
        [Import]
        private INativeLicenseApi _nativeLicenseApi;

		protected UpdateLicensesRequest CreateRequestWithNativeApi(
			IComputerIdFactory computerIdFactory,
			IHandleStore handleStore
		)
		{
			return this.CreateRequestWithPendingQueue(
				computerIdFactory,
				handleStore,
				this._nativeLicenseApi
			);
		}
    }

    internal class UpdateLicensesRequestWithHandleStoreFactory : UpdateLicensesRequestWithNativeLicenseApiFactory
    {
        [Import]
        private IHandleStore _handleStore;

		protected UpdateLicensesRequest CreateRequestWithHandleStore(
			IComputerIdFactory computerIdFactory
		)
		{
			return this.CreateRequestWithNativeApi(
				computerIdFactory,
				this._handleStore
			);
		}
    }

    internal class UpdateLicensesRequestWithComputerIdFactory : UpdateLicensesRequestWithHandleStoreFactory
    {
        [Import]
        private IComputerIdFactory _computerIdFactory;

		/// <summary>
		/// The top of the chain; it takes no arguments because every dependency comes from an
		/// import somewhere in the hierarchy.
		/// </summary>
		protected UpdateLicensesRequest CreateRequestWithComputerId()
		{
			return this.CreateRequestWithHandleStore(
				this._computerIdFactory
			);
		}
    }

    /// <summary>
    /// Exported under IFactory&lt;IUpdateLicensesRequest&gt;, the contract that consumers import to
    /// get this factory.
    /// </summary>
    [Export(typeof(IFactory<IUpdateLicensesRequest>))]
    internal class UpdateLicensesRequestExportFactory : UpdateLicensesRequestWithComputerIdFactory, IFactory<IUpdateLicensesRequest>
    {
		#region IFactory<IUpdateLicensesRequest> Members

		public virtual IUpdateLicensesRequest CreateInstance()
			{
				// Each call builds a new UpdateLicensesRequest from the current values of all
				// seven imported fields.
				return this.CreateRequestWithComputerId();
			}

		#endregion

	}
}
