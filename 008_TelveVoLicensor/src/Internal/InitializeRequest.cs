/*
 * Starts the licensor. DoRequest hands the current time, whether Mode is Client, and the optional
 * session settings to the licensor configuration's Initialize. Mode defaults to Client and
 * Settings to null, so a caller that sets neither initializes as a client with no settings.
 */
namespace TelveVo.Licensor.Internal
{
	using System;
	using System.ComponentModel.Composition;
	using TelveVo.Licensor.Internal.API;

	internal class InitializeRequest : Request, IInitializeRequest
	{
        private ILicensorConfiguration _licensorConfiguration;

        private InitializationMode _mode;

        private ILicensorSessionSettings _settings;

		public InitializeRequest(ILicensorConfiguration licensorConfiguration)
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
		public virtual InitializationMode Mode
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
		public virtual ILicensorSessionSettings Settings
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

        protected override void
        DoRequest()
        {
            // Taken when the request runs, not when it is built.
            DateTime startTime = DateTime.Now;

            // The boolean is true only for InitializationMode.Client; every other mode passes
            // false.
            _licensorConfiguration.Initialize(startTime, 
                _mode == InitializationMode.Client, 
                _settings);
        }
	}
}
