/*
 * Request that releases a license handle through the native license API after first removing the
 * handle from the handle store. It passes this computer's ID part to the native call as server
 * input, in the form computerId=<part>.
 */
namespace TelveVo.Licensor.Internal
{
    using System;
    using TelveVo.Licensor.Internal.API;

    internal class ReleaseLicenseRequest : Request, IReleaseLicenseRequest
    {
        private readonly IComputerIdFactory _computerIdFactory;
        private readonly IHandleStore _handleStore;
        private readonly INativeLicenseApi _nativeLicenseApi;
        /// <summary>
        /// Starts at 0 and must be set through LicenseHandle before the request runs. A value of 0
        /// skips the handle-store removal but is still passed to ReleaseLicense.
        /// </summary>
        private uint _handle;

        public ReleaseLicenseRequest(
            IComputerIdFactory computerIdFactory,
            IHandleStore handleStore,
            INativeLicenseApi nativeLicenseApi)
        {
            try
            {
                this._computerIdFactory = computerIdFactory;
                this._handleStore = handleStore;
                this._nativeLicenseApi = nativeLicenseApi;
                this._handle = default(uint);
            }
            catch (Exception)
            {
                this.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Handle of the license to release
        /// </summary>
        public virtual uint LicenseHandle
        {
            get
            {
                return this._handle;
            }

            set
            {
                this._handle = value;
            }
        }

        /// <summary>
        /// Method provides a hook for handling the request
        /// </summary>
        protected override void DoRequest()
        {
            var handle = this._handle;
            var computerIdPart = this._computerIdFactory.ThisComputer.IdPart;
            var serverData = default(NativeServerData);
            serverData.Input = "computerId=" + computerIdPart;
            // A handle of 0 counts as no stored handle, so the store is touched only for a nonzero
            // handle, and its entry is removed before the native release runs.
            if (handle != 0)
            {
                this._handleStore.RemoveHandle(handle);
            }

            this._nativeLicenseApi.ReleaseLicense(this._handle, ref serverData);
        }
    }
}
