/*
 * Reports which license locations hold handles for one feature. After FeatureName and
 * FeatureVersion are set, DoRequest scans every entry in the handle store. It combines the Source
 * flags of the entries whose name and version both match, and SourceLocation then reads the
 * result.
 */
namespace TelveVo.Licensor.Internal
{
	using System.ComponentModel.Composition;
	using TelveVo.Licensor.Internal.API;

	internal class GetHeldFeatureSourceRequest : Request, IGetHeldFeatureSourceRequest
	{
        private IHandleStore _handleStore;

        private string _featureName;

        private string _featureVersion;

        private LicenseLocations _sourceLocation;


		/// <summary>
		/// Disposes itself if the assignment throws before constructed is set.
		/// </summary>
		public GetHeldFeatureSourceRequest(IHandleStore handleStore)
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
		public virtual LicenseLocations SourceLocation
		{
            get
            {
                return _sourceLocation;
            }
		}

        protected override void
        DoRequest()
        {
            // Reset to None so that a rerun drops earlier flags and no match yields None. For
            // example, one matching handle from Internal and one from Network give Internal |
            // Network.
            _sourceLocation = LicenseLocations.None;
            foreach (HandleEntry entry in _handleStore.Handles)
            {
                // Plain string equality, which is case-sensitive; a null FeatureName matches only
                // entries whose name is also null.
                if (entry.FeatureName == _featureName && entry.FeatureVersion == _featureVersion)
                {
                    _sourceLocation |= entry.Source;
                }
            }
        }
	}
}
