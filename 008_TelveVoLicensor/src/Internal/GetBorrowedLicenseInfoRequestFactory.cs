/*
 * Builds GetBorrowedLicenseInfoRequest objects for the MEF composition container. The exported
 * factory inherits a field that composition fills with the INativeInfoApi import, and
 * CreateInstance passes that field to each new request. The factory must therefore be composed
 * before CreateInstance is called.
 */
namespace TelveVo.Licensor.Internal
{
	using System.ComponentModel.Composition;
	using TelveVo.Licensor.Internal.API;

	internal class GetBorrowedLicenseInfoRequestCreatorBase
	{
        protected GetBorrowedLicenseInfoRequest
        BuildBorrowedLicenseInfoRequest(INativeInfoApi nativeInfoApi)
        {
            return new GetBorrowedLicenseInfoRequest(nativeInfoApi);
        }
	}

	internal class GetBorrowedLicenseInfoRequestCreatorWithNativeApi : GetBorrowedLicenseInfoRequestCreatorBase
	{
        [Import(typeof(INativeInfoApi))]
        private INativeInfoApi _nativeInfoApi;

        protected GetBorrowedLicenseInfoRequest
        BuildBorrowedLicenseInfoRequestFromNativeApi()
        {
            return new GetBorrowedLicenseInfoRequest(_nativeInfoApi);
        }
	}

	[Export(typeof(IFactory<IGetBorrowedLicenseInfoRequest>))]
	internal class GetBorrowedLicenseInfoRequestFactory : GetBorrowedLicenseInfoRequestCreatorWithNativeApi, IFactory<IGetBorrowedLicenseInfoRequest>
	{
        /// <summary>
        /// Each call returns a new request; none is cached or shared between callers.
        /// </summary>
        public virtual IGetBorrowedLicenseInfoRequest
        CreateInstance()
        {
		    return BuildBorrowedLicenseInfoRequestFromNativeApi();
        }
	}
}
