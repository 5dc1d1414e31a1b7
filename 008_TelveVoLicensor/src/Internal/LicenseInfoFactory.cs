using System.ComponentModel.Composition;
using TelveVo.Licensor;
using TelveVo.Licensor.Internal.API;

namespace TelveVo.Licensor.Internal
{
    /// <summary>
    /// Bottom of a chain of creator classes. Each level imports one dependency and adds it to the
    /// constructor call.
    /// </summary>
    internal class LicenseInfoCreatorBase
    {
        protected LicenseInfo CreateLicenseInfo(ILicenseContainer _a, IRequestHandler _b, IFactory<IBorrowLicenseRequest> _c, IFactory<IReturnLicenseRequest> _d, IFactory<ICleanExpiredBorrowedLicenseRequest> _e, IFactory<IGetClientsRequest> _f, IFactory<IGetBorrowedLicenseInfoRequest> _g, IFactory<IIssueRemoteBorrowedLicenseRequest> _h)
        {
            return new LicenseInfo(_a, _b, _c, _d, _e, _f, _g, _h);
        }
    }

    class IssueRemoteBorrowedLicenseCreator : LicenseInfoCreatorBase
    {
        /// <summary>
        /// Filled by MEF field import during composition. It stays null if CreateInstance runs
        /// first.
        /// </summary>
        [Import(typeof(IFactory<IIssueRemoteBorrowedLicenseRequest>))]
        private IFactory<IIssueRemoteBorrowedLicenseRequest> _arg;
        /// <summary>
        /// Each private _arg belongs to its own level, so the same field name in subclasses does
        /// not clash.
        /// </summary>
        protected LicenseInfo CreateWithIssueRemoteBorrow(ILicenseContainer _a, IRequestHandler _b, IFactory<IBorrowLicenseRequest> _c, IFactory<IReturnLicenseRequest> _d, IFactory<ICleanExpiredBorrowedLicenseRequest> _e, IFactory<IGetClientsRequest> _f, IFactory<IGetBorrowedLicenseInfoRequest> _g)
        {
            IFactory<IIssueRemoteBorrowedLicenseRequest> _h = _arg;
            return new LicenseInfo(_a, _b, _c, _d, _e, _f, _g, _h);
        }
    }

    class BorrowedLicenseInfoCreator : IssueRemoteBorrowedLicenseCreator
    {
        [Import(typeof(IFactory<IGetBorrowedLicenseInfoRequest>))]
        private IFactory<IGetBorrowedLicenseInfoRequest> _arg;
        protected LicenseInfo CreateWithBorrowedLicenseInfo(ILicenseContainer _a, IRequestHandler _b, IFactory<IBorrowLicenseRequest> _c, IFactory<IReturnLicenseRequest> _d, IFactory<ICleanExpiredBorrowedLicenseRequest> _e, IFactory<IGetClientsRequest> _f)
        {
            // Supplies this level's factory as the last constructor argument. Outer levels supply
            // the arguments before it.
            return CreateWithIssueRemoteBorrow(_a, _b, _c, _d, _e, _f, _arg);
        }
    }

    class GetClientsCreator : BorrowedLicenseInfoCreator
    {
        [Import(typeof(IFactory<IGetClientsRequest>))]
        private IFactory<IGetClientsRequest> _arg;
        protected LicenseInfo CreateWithGetClients(ILicenseContainer _a, IRequestHandler _b, IFactory<IBorrowLicenseRequest> _c, IFactory<IReturnLicenseRequest> _d, IFactory<ICleanExpiredBorrowedLicenseRequest> _e)
        {
            return CreateWithBorrowedLicenseInfo(_a, _b, _c, _d, _e, _arg);
        }
    }

    class CleanExpiredBorrowedLicenseCreator : GetClientsCreator
    {
        [Import(typeof(IFactory<ICleanExpiredBorrowedLicenseRequest>))]
        private IFactory<ICleanExpiredBorrowedLicenseRequest> _arg;
        protected LicenseInfo CreateWithCleanExpired(ILicenseContainer _a, IRequestHandler _b, IFactory<IBorrowLicenseRequest> _c, IFactory<IReturnLicenseRequest> _d)
        {
            return CreateWithGetClients(_a, _b, _c, _d, _arg);
        }
    }

    class ReturnLicenseCreator : CleanExpiredBorrowedLicenseCreator
    {
        [Import(typeof(IFactory<IReturnLicenseRequest>))]
        private IFactory<IReturnLicenseRequest> _arg;
        protected LicenseInfo CreateWithReturn(ILicenseContainer _a, IRequestHandler _b, IFactory<IBorrowLicenseRequest> _c)
        {
            return CreateWithCleanExpired(_a, _b, _c, _arg);
        }
    }

    class BorrowLicenseCreator : ReturnLicenseCreator
    {
        [Import(typeof(IFactory<IBorrowLicenseRequest>))]
        private IFactory<IBorrowLicenseRequest> _arg;
        protected LicenseInfo CreateWithBorrow(ILicenseContainer _a, IRequestHandler _b)
        {
            return CreateWithReturn(_a, _b, _arg);
        }
    }

    class RequestHandlerCreator : BorrowLicenseCreator
    {
        [Import(typeof(IRequestHandler))]
        private IRequestHandler _arg;
        protected LicenseInfo CreateWithRequestHandler(ILicenseContainer _a)
        {
            return CreateWithBorrow(_a, _arg);
        }
    }

    class LicenseContainerCreator : RequestHandlerCreator
    {
        [Import(typeof(ILicenseContainer))]
        private ILicenseContainer _arg;
        protected LicenseInfo CreateWithLicenseContainer()
        {
            // The outermost level supplies the first constructor argument, the license container.
            return CreateWithRequestHandler(_arg);
        }
    }

    /// <summary>
    /// The factory MEF exports. Composing it satisfies every import up the inheritance chain.
    /// </summary>
    [Export(typeof(IFactory<TelveVo.Licensor.Internal.API.ILicenseInfoImpl>))]
	class LicenseInfoFactory : LicenseContainerCreator, IFactory<TelveVo.Licensor.Internal.API.ILicenseInfoImpl>
	{


		/// <summary>
		/// Each call builds a new LicenseInfo around the same imported dependencies.
		/// </summary>
		public virtual TelveVo.Licensor.Internal.API.ILicenseInfoImpl CreateInstance()
		{
            return CreateWithLicenseContainer();
		}

		
	}
}
