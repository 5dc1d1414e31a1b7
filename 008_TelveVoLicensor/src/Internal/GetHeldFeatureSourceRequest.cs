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
	/// Finds which stores the handles currently held for one feature came from.
	/// </summary>
	internal class GetHeldFeatureSourceRequest : Request, IGetHeldFeatureSourceRequest
	{
		#region (member vars inserted by Code-O-Delete tool)
        private IHandleStore _handleStore;

        private string _featureName;

        private string _featureVersion;

        private LicenseLocations _sourceLocation;

		#endregion (member vars inserted by Code-O-Delete tool)

		#region (cons / dest inserted by Code-O-Delete tool)
		/// <summary>
		/// Disposes itself if the assignment throws before constructed is set.
		/// </summary>
		public GetHeldFeatureSourceRequest(IHandleStore handleStore)
		#region (cons body)
        {
            bool constructed = false;
            try
            {
                _handleStore = handleStore;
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
		/// Read-only; it is combined from every matching handle and is 0 when none match.
		/// </summary>
		public virtual LicenseLocations SourceLocation
		#region (SourceLocation property body)
		{
            get
            {
                return _sourceLocation;
            }
		}
		#endregion (SourceLocation property body)

		#region (member functions inserted by Code-O-Delete tool)
        protected override void
        DoRequest()
		#region (DoRequest body)
        {
            // Reset so that OR-ing starts from no locations on each run.
            _sourceLocation = LicenseLocations.None;
            foreach (HandleEntry entry in _handleStore.Handles)
            {
                // Uses string equality, so a null name or version matches only handles whose field
                // is also null.
                if (entry.FeatureName == _featureName && entry.FeatureVersion == _featureVersion)
                {
                    // OR-ing means a feature held from both stores reports both flags.
                    _sourceLocation |= entry.Source;
                }
            }
        }
		#endregion (DoRequest body)
		#endregion (member functions inserted by Code-O-Delete tool)
	}
}
