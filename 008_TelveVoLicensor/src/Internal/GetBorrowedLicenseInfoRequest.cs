/*
 * Looks up which server issued a borrowed license for one feature. A caller sets FeatureName and
 * FeatureVersion, and the request then runs DoRequest. Afterwards IssuingServer holds the server
 * name from the native info API, or null when GetBorrowedFeatureInfo returns false.
 */
namespace TelveVo.Licensor.Internal
{
	using System.ComponentModel.Composition;
	using TelveVo.Licensor.Internal.API;

	internal class GetBorrowedLicenseInfoRequest : Request, IGetBorrowedLicenseInfoRequest
	{
        private INativeInfoApi _nativeInfoApi;

        private string _featureName;

        private string _featureVersion;
        
        private string _issuingServer;

		/// <summary>
		/// constructed becomes true only after the field is stored. If anything before that throws,
		/// the finally block calls Dispose(true) on the half-built object, and the exception still
		/// propagates.
		/// </summary>
		public GetBorrowedLicenseInfoRequest(INativeInfoApi nativeInfoApi)
        {
            bool constructed = false;
            try
            {
                _nativeInfoApi = nativeInfoApi;
                constructed = true;
            }
            finally
            {
                if (false == constructed)
                {
                    this.Dispose(true);
                }
            }
        }
		public virtual string FeatureName
		{
            get
            {
                return _featureName;
            }
            set
            {
                _featureName = value;
            }
		}
		public virtual string FeatureVersion
		{
            get
            {
                return _featureVersion;
            }
            set
            {
                _featureVersion = value;
            }
		}
		public virtual string IssuingServer
		{
            get
            {
                return _issuingServer;
            }
		}

        protected override void
        DoRequest()
        {
            NativeBorrowedFeatureInfo info = new NativeBorrowedFeatureInfo();

            // Cleared first so that a failed lookup leaves null rather than the result of an
            // earlier run.
            _issuingServer = null;

            if (_nativeInfoApi.GetBorrowedFeatureInfo(_featureName, _featureVersion, 0, ref info))
            {
                _issuingServer = info.IssuingServer;
            }
        }
	}
}
