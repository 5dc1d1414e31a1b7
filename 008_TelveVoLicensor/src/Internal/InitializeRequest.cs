namespace TelveVo.Licensor.Internal
{
	#region (C++ namespace aliases inserted by Code-O-Delete tool)
	#endregion
	#region (extern class declarations inserted by Code-O-Delete tool)
	#endregion
	#region (includes inserted by Code-O-Delete tool)
	#endregion
	using System;
	using System.ComponentModel.Composition;
	using TelveVo.Licensor.Internal.API;
	#region (using directives inserted by Code-O-Delete tool)
	#endregion

	/// <summary>
	/// Starts a licensing session through the configuration, in client mode unless Mode is changed.
	/// </summary>
	internal class InitializeRequest : Request, IInitializeRequest
	{
		#region (member vars inserted by Code-O-Delete tool)
        private ILicensorConfiguration _licensorConfiguration;

        private InitializationMode _mode;

        private ILicensorSessionSettings _settings;
		#endregion (member vars inserted by Code-O-Delete tool)

		#region (cons / dest inserted by Code-O-Delete tool)
		/// <summary>
		/// Defaults to client mode with null settings; disposes itself if setup throws.
		/// </summary>
		public InitializeRequest(ILicensorConfiguration licensorConfiguration)
		#region (cons body)
        {
            bool constructed = false;
            try
            {
                _licensorConfiguration = licensorConfiguration;
                _mode = InitializationMode.Client;
                _settings = null;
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
		public virtual InitializationMode Mode
		#region (Mode property body)
		{
            get
            {
                return _mode;
            }
            set
            {
                _mode = value;
            }
		}
		#endregion (Mode property body)
		public virtual ILicensorSessionSettings Settings
		#region (Settings property body)
		{
            get
            {
                return _settings;
            }
            set
            {
                _settings = value;
            }
		}
		#endregion (Settings property body)

		#region (member functions inserted by Code-O-Delete tool)
        protected override void
        DoRequest()
		#region (DoRequest body)
        {
            // The start time is taken when the request runs, not when it is created.
            DateTime startTime = DateTime.Now;

            // Only the Client mode passes true; every other mode passes false.
            _licensorConfiguration.Initialize(startTime, 
                _mode == InitializationMode.Client, 
                _settings);
        }
		#endregion (DoRequest body)
		#endregion (member functions inserted by Code-O-Delete tool)
	}
}
