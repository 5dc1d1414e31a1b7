/*
 * Builds ReleaseLicenseRequest objects for MEF through a chain of classes, three of which each
 * import one dependency. The exported factory's CreateInstance hands the imported computer-ID
 * factory to the handle-store layer, which adds the handle store. The native-API layer then adds
 * the native license API and constructs the request. The returned request still needs its
 * LicenseHandle set before it runs.
 */
namespace TelveVo.Licensor.Internal
{
    using TelveVo.Licensor.Internal.API;

    internal class ReleaseLicenseRequestFactoryBase
    {
        protected ReleaseLicenseRequest CreateReleaseLicenseRequest(IComputerIdFactory computerIdFactory, IHandleStore handleStore, INativeLicenseApi nativeLicenseApi)
        {
            return new ReleaseLicenseRequest(computerIdFactory, handleStore, nativeLicenseApi);
        }
    }

    internal class ReleaseLicenseRequestNativeApiFactory : ReleaseLicenseRequestFactoryBase
    {
        /// <summary>
        /// The import for the parameter: nativeLicenseApi 
        /// </summary>
        [System.ComponentModel.Composition.Import(typeof(INativeLicenseApi))]
        private INativeLicenseApi _nativeLicenseApi = default(INativeLicenseApi);

        protected ReleaseLicenseRequest CreateNativeApiReleaseLicenseRequest(IComputerIdFactory computerIdFactory, IHandleStore handleStore)
        {
            return new ReleaseLicenseRequest(computerIdFactory, handleStore, this._nativeLicenseApi);
        }
    }

    internal class ReleaseLicenseRequestHandleStoreFactory : ReleaseLicenseRequestNativeApiFactory
    {
        /// <summary>
        /// The import for the parameter: handleStore 
        /// </summary>
        [System.ComponentModel.Composition.Import(typeof(IHandleStore))]
        private IHandleStore _handleStore = default(IHandleStore);

        protected ReleaseLicenseRequest CreateHandleStoreReleaseLicenseRequest(IComputerIdFactory computerIdFactory)
        {
            return this.CreateNativeApiReleaseLicenseRequest(
                computerIdFactory, this._handleStore);
        }
    }

    internal class ReleaseLicenseRequestComputerIdFactory : ReleaseLicenseRequestHandleStoreFactory
    {
        /// <summary>
        /// The import for the parameter: computerIdFactory 
        /// </summary>
        [System.ComponentModel.Composition.Import(typeof(IComputerIdFactory))]
        private IComputerIdFactory _computerIdFactory = default(IComputerIdFactory);

        protected ReleaseLicenseRequest CreateComputerIdReleaseLicenseRequest()
        {
            return this.CreateHandleStoreReleaseLicenseRequest(
                _computerIdFactory);
        }
    }

    [System.ComponentModel.Composition.Export(typeof(IFactory<IReleaseLicenseRequest>))]
    internal class ReleaseLicenseRequestFactory : ReleaseLicenseRequestComputerIdFactory, IFactory<IReleaseLicenseRequest>
    {
        /// <summary>
        /// Each call yields a new request with LicenseHandle at 0.
        /// </summary>
        public virtual IReleaseLicenseRequest CreateInstance()
        {
            return this.CreateComputerIdReleaseLicenseRequest();
        }
    }
}
