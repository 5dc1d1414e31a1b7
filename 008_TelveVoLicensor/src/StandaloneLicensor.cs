/*
 * Licensor for standalone use, exported under the unnamed ILicensor contract and created anew for
 * each import. It adds no members of its own. Calling the inherited Initialize(settings) starts
 * the session in Client mode through an Initialize request, and all other behaviour comes
 * unchanged from the base class.
 */
using System.ComponentModel.Composition;
using TelveVo.Licensor.Internal;
using TelveVo.Licensor.Internal.API;

namespace TelveVo.Licensor
{
    /// <summary>
    /// Licensor API for initializing in standalone mode.
    /// </summary>
    [Export(typeof(ILicensor))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    class StandaloneLicensor : Licensor
    {
        /// <summary>
        /// Every import is forwarded to the base, which subscribes to collaborator events and
        /// registers with the renewal service, so instances should be disposed to release both.
        /// </summary>
        [ImportingConstructor]
        public StandaloneLicensor([Import] IClientManager clientManager,
                              [Import] ICurrentLicensorSessionSettings currentLicensorSessionSettings,
                              [Import] ILicenseStoreInternal licenseStoreImpl,
                              [Import] ILicensorConfiguration licensorConfiguration,
                              [Import] IProductKeyTracker productKeyTracker,
                              [Import] IRenewalService renewalService,
                              [Import] IRequestHandler requestHandler,
                              [Import] IServerConnectionManager serverConnectionManager,
                              [Import] IFactory<IInitializeRequest> initializeRequestFactory,
                              [Import] IFactory<ILicenseImpl> licenseImplFactory,
                              [Import] IFactory<IRequestLicenseRequest> requestLicenseRequestFactory,
                              [Import] IFactory<ITerminateRequest> terminateRequestFactory) :
            base(clientManager, currentLicensorSessionSettings, licenseStoreImpl, licensorConfiguration, productKeyTracker, 
                 renewalService, requestHandler, serverConnectionManager, initializeRequestFactory, licenseImplFactory,
                 requestLicenseRequestFactory, terminateRequestFactory)
        {
        }
    }
}
