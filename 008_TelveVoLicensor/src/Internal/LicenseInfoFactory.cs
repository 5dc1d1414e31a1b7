/*
 * Builds LicenseInfo objects through a chain of subclasses, one link per dependency. Each class in
 * the chain holds one MEF-imported dependency in a private field. Its protected method takes the
 * dependencies gathered so far, adds its own, and calls the method of the class it derives from.
 * LicenseInfoFactory.CreateInstance starts the chain with no arguments, so a call runs from the
 * license container through the request handler and the request factories until
 * IssueRemoteBorrowedLicenseCreator constructs the LicenseInfo with all eight. Every object a
 * factory creates gets the same references held in these fields, and its caller must still call
 * Initialize on it.
 */
using System.ComponentModel.Composition;
using TelveVo.Licensor;
using TelveVo.Licensor.Internal.API;

namespace TelveVo.Licensor.Internal
{
    /// <summary>
    /// Takes all eight dependencies from its caller and imports none itself, so it passes them
    /// straight into the LicenseInfo constructor in the same order.
    /// </summary>
    internal class LicenseInfoCreatorBase
    {
        protected LicenseInfo CreateLicenseInfo(ILicenseContainer licenseContainer, IRequestHandler requestHandler, IFactory<IBorrowLicenseRequest> borrowLicenseRequestFactory, IFactory<IReturnLicenseRequest> returnLicenseRequestFactory, IFactory<ICleanExpiredBorrowedLicenseRequest> cleanExpiredBorrowedLicenseRequestFactory, IFactory<IGetClientsRequest> getClientsRequestFactory, IFactory<IGetBorrowedLicenseInfoRequest> getBorrowedLicenseInfoRequestFactory, IFactory<IIssueRemoteBorrowedLicenseRequest> issueRemoteBorrowedLicenseRequestFactory)
        {
            return new LicenseInfo(licenseContainer, requestHandler, borrowLicenseRequestFactory, returnLicenseRequestFactory, cleanExpiredBorrowedLicenseRequestFactory, getClientsRequestFactory, getBorrowedLicenseInfoRequestFactory, issueRemoteBorrowedLicenseRequestFactory);
        }
    }

    /// <summary>
    /// This is the last link before construction: callers supply seven dependencies, and this class
    /// adds the remote-borrow request factory as the eighth constructor argument.
    /// </summary>
    class IssueRemoteBorrowedLicenseCreator : LicenseInfoCreatorBase
    {
        /// <summary>
        /// Like every import in this chain, it is filled when a MEF container composes the factory.
        /// On an instance that was never composed it stays null and is passed on as null.
        /// </summary>
        [Import(typeof(IFactory<IIssueRemoteBorrowedLicenseRequest>))]
        private IFactory<IIssueRemoteBorrowedLicenseRequest> _issueRemoteBorrowedLicenseRequestFactory;
        protected LicenseInfo CreateWithIssueRemoteBorrow(ILicenseContainer licenseContainer, IRequestHandler requestHandler, IFactory<IBorrowLicenseRequest> borrowLicenseRequestFactory, IFactory<IReturnLicenseRequest> returnLicenseRequestFactory, IFactory<ICleanExpiredBorrowedLicenseRequest> cleanExpiredBorrowedLicenseRequestFactory, IFactory<IGetClientsRequest> getClientsRequestFactory, IFactory<IGetBorrowedLicenseInfoRequest> getBorrowedLicenseInfoRequestFactory)
        {
            return new LicenseInfo(licenseContainer, requestHandler, borrowLicenseRequestFactory, returnLicenseRequestFactory, cleanExpiredBorrowedLicenseRequestFactory, getClientsRequestFactory, getBorrowedLicenseInfoRequestFactory, _issueRemoteBorrowedLicenseRequestFactory);
        }
    }

    /// <summary>
    /// Adds the borrowed-license-info request factory, so its callers need supply only six
    /// dependencies.
    /// </summary>
    class BorrowedLicenseInfoCreator : IssueRemoteBorrowedLicenseCreator
    {
        [Import(typeof(IFactory<IGetBorrowedLicenseInfoRequest>))]
        private IFactory<IGetBorrowedLicenseInfoRequest> _getBorrowedLicenseInfoRequestFactory;
        protected LicenseInfo CreateWithBorrowedLicenseInfo(ILicenseContainer licenseContainer, IRequestHandler requestHandler, IFactory<IBorrowLicenseRequest> borrowLicenseRequestFactory, IFactory<IReturnLicenseRequest> returnLicenseRequestFactory, IFactory<ICleanExpiredBorrowedLicenseRequest> cleanExpiredBorrowedLicenseRequestFactory, IFactory<IGetClientsRequest> getClientsRequestFactory)
        {
            return CreateWithIssueRemoteBorrow(licenseContainer, requestHandler, borrowLicenseRequestFactory, returnLicenseRequestFactory, cleanExpiredBorrowedLicenseRequestFactory, getClientsRequestFactory, _getBorrowedLicenseInfoRequestFactory);
        }
    }

    /// <summary>
    /// Adds the get-clients request factory as the sixth argument, leaving five for its callers.
    /// </summary>
    class GetClientsCreator : BorrowedLicenseInfoCreator
    {
        [Import(typeof(IFactory<IGetClientsRequest>))]
        private IFactory<IGetClientsRequest> _getClientsRequestFactory;
        protected LicenseInfo CreateWithGetClients(ILicenseContainer licenseContainer, IRequestHandler requestHandler, IFactory<IBorrowLicenseRequest> borrowLicenseRequestFactory, IFactory<IReturnLicenseRequest> returnLicenseRequestFactory, IFactory<ICleanExpiredBorrowedLicenseRequest> cleanExpiredBorrowedLicenseRequestFactory)
        {
            return CreateWithBorrowedLicenseInfo(licenseContainer, requestHandler, borrowLicenseRequestFactory, returnLicenseRequestFactory, cleanExpiredBorrowedLicenseRequestFactory, _getClientsRequestFactory);
        }
    }

    /// <summary>
    /// Adds the clean-expired request factory as the fifth argument.
    /// </summary>
    class CleanExpiredBorrowedLicenseCreator : GetClientsCreator
    {
        [Import(typeof(IFactory<ICleanExpiredBorrowedLicenseRequest>))]
        private IFactory<ICleanExpiredBorrowedLicenseRequest> _cleanExpiredBorrowedLicenseRequestFactory;
        protected LicenseInfo CreateWithCleanExpired(ILicenseContainer licenseContainer, IRequestHandler requestHandler, IFactory<IBorrowLicenseRequest> borrowLicenseRequestFactory, IFactory<IReturnLicenseRequest> returnLicenseRequestFactory)
        {
            return CreateWithGetClients(licenseContainer, requestHandler, borrowLicenseRequestFactory, returnLicenseRequestFactory, _cleanExpiredBorrowedLicenseRequestFactory);
        }
    }

    /// <summary>
    /// Adds the return request factory as the fourth argument.
    /// </summary>
    class ReturnLicenseCreator : CleanExpiredBorrowedLicenseCreator
    {
        [Import(typeof(IFactory<IReturnLicenseRequest>))]
        private IFactory<IReturnLicenseRequest> _returnLicenseRequestFactory;
        protected LicenseInfo CreateWithReturn(ILicenseContainer licenseContainer, IRequestHandler requestHandler, IFactory<IBorrowLicenseRequest> borrowLicenseRequestFactory)
        {
            return CreateWithCleanExpired(licenseContainer, requestHandler, borrowLicenseRequestFactory, _returnLicenseRequestFactory);
        }
    }

    /// <summary>
    /// Adds the borrow request factory as the third argument, leaving callers only the container
    /// and request handler.
    /// </summary>
    class BorrowLicenseCreator : ReturnLicenseCreator
    {
        [Import(typeof(IFactory<IBorrowLicenseRequest>))]
        private IFactory<IBorrowLicenseRequest> _borrowLicenseRequestFactory;
        protected LicenseInfo CreateWithBorrow(ILicenseContainer licenseContainer, IRequestHandler requestHandler)
        {
            return CreateWithReturn(licenseContainer, requestHandler, _borrowLicenseRequestFactory);
        }
    }

    /// <summary>
    /// Adds the imported request handler, which every created LicenseInfo uses to run all its
    /// requests.
    /// </summary>
    class RequestHandlerCreator : BorrowLicenseCreator
    {
        [Import(typeof(IRequestHandler))]
        private IRequestHandler _requestHandler;
        protected LicenseInfo CreateWithRequestHandler(ILicenseContainer licenseContainer)
        {
            return CreateWithBorrow(licenseContainer, _requestHandler);
        }
    }

    /// <summary>
    /// Adds the imported license container, the first argument, so the whole chain needs no input
    /// from its caller.
    /// </summary>
    class LicenseContainerCreator : RequestHandlerCreator
    {
        [Import(typeof(ILicenseContainer))]
        private ILicenseContainer _licenseContainer;
        protected LicenseInfo CreateWithLicenseContainer()
        {
            return CreateWithRequestHandler(_licenseContainer);
        }
    }

    /// <summary>
    /// Exported under the IFactory&lt;ILicenseInfoImpl&gt; contract, so code that imports that
    /// contract receives this class with the imports of its whole base chain satisfied by the
    /// container.
    /// </summary>
    [Export(typeof(IFactory<TelveVo.Licensor.Internal.API.ILicenseInfoImpl>))]
	class LicenseInfoFactory : LicenseContainerCreator, IFactory<TelveVo.Licensor.Internal.API.ILicenseInfoImpl>
	{


		/// <summary>
		/// Each call constructs a new LicenseInfo. For example, two calls give two separate objects
		/// that share one request handler reference and one license container reference.
		/// </summary>
		public virtual TelveVo.Licensor.Internal.API.ILicenseInfoImpl CreateInstance()
		{
            return CreateWithLicenseContainer();
		}

		
	}
}
