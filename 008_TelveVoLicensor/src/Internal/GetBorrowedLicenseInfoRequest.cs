namespace TelveVo.Licensor.Internal
{
	#region (C++ namespace aliases inserted by Code-O-Delete tool)
	#endregion
	#region (extern class declarations inserted by Code-O-Delete tool)
	#endregion
	#region (includes inserted by Code-O-Delete tool)
	#endregion
	using System.ComponentModel.Composition;
	using TelveVo.Licensor.Internal.API;
	#region (using directives inserted by Code-O-Delete tool)
	#endregion

	/// <summary>
	/// Looks up the issuing server of a borrowed feature, keyed by the feature name and version set
	/// before the request runs.
	/// </summary>
	internal class GetBorrowedLicenseInfoRequest : Request, IGetBorrowedLicenseInfoRequest
	{
		#region (member vars inserted by Code-O-Delete tool)
        private INativeInfoApi _nativeInfoApi;

        private string _featureName;

        private string _featureVersion;
        
        private string _issuingServer;
		#endregion (member vars inserted by Code-O-Delete tool)

		#region (cons / dest inserted by Code-O-Delete tool)
		/// <summary>
		/// The try/finally runs Dispose(true) only if the assignment throws, so a half-built
		/// request does not stay alive.
		/// </summary>
		public GetBorrowedLicenseInfoRequest(INativeInfoApi nativeInfoApi)
		#region (cons body)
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
		#endregion (cons body)
		#endregion (cons / dest inserted by Code-O-Delete tool)
		public virtual string FeatureName
		#region (FeatureName property body)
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
		#endregion (FeatureName property body)
		public virtual string FeatureVersion
		#region (FeatureVersion property body)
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
		#endregion (FeatureVersion property body)
		/// <summary>
		/// Read-only; it is null until DoRequest finds a borrowed entry for the feature.
		/// </summary>
		public virtual string IssuingServer
		#region (IssuingServer property body)
		{
            get
            {
                return _issuingServer;
            }
		}
		#endregion (IssuingServer property body)

		#region (member functions inserted by Code-O-Delete tool)
        protected override void
        DoRequest()
		#region (DoRequest body)
        {
            NativeBorrowedFeatureInfo info = new NativeBorrowedFeatureInfo();

            // Cleared first so a rerun that finds nothing does not report the server from an
            // earlier run.
            _issuingServer = null;

            // Asks only for archive 0, so only the first borrowed entry for the feature is read.
            if (_nativeInfoApi.GetBorrowedFeatureInfo(_featureName, _featureVersion, 0, ref info))
            {
                _issuingServer = info.IssuingServer;
            }
        }
		#endregion (DoRequest body)
		#endregion (member functions inserted by Code-O-Delete tool)
	}
}
