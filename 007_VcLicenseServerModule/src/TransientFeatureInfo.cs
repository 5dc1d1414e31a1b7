namespace VcLicenseServerModule
{
    /// <summary>
    /// What the installed licenses say about a feature but the data store does not keep: how it
    /// can be activated and how many of its licenses can be commuted.
    /// </summary>
    internal struct TransientFeatureInfo
    {
        public FeatureActivationTypes ActivationTypes { get; set; }

        public int CommuterLimit { get; set; }

        /// <summary>
        /// Merges the information of two licenses for one feature.
        /// </summary>
        public static TransientFeatureInfo operator +( TransientFeatureInfo a, TransientFeatureInfo b )
        {
            return new TransientFeatureInfo
            {
                ActivationTypes = a.ActivationTypes | b.ActivationTypes,
                CommuterLimit = a.CommuterLimit + b.CommuterLimit
            };
        }
    }
}
