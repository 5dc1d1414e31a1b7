/*
 * MEF-exported factory that makes a new TerminateRequest on each CreateInstance call.
 * CreateInstance goes through the configured factory, which passes the ILicensorConfiguration that
 * MEF imported into its field. The base class offers the same construction with a configuration
 * passed in explicitly.
 */
using TelveVo.Licensor.Internal.API;
using System.ComponentModel.Composition;

namespace TelveVo.Licensor.Internal
{
	class TerminateRequestFactoryBase
	{
		protected TerminateRequest CreateTerminateRequest(ILicensorConfiguration licensorConfiguration)
		{
			return new TerminateRequest(licensorConfiguration);
		}

		public TerminateRequestFactoryBase()
		{
		}
	}

	class TerminateRequestConfiguredFactory : TerminateRequestFactoryBase
	{
		[Import(typeof(ILicensorConfiguration))]
		private ILicensorConfiguration _licensorConfiguration;

		protected TerminateRequest CreateConfiguredTerminateRequest()
		{
			return new TerminateRequest(_licensorConfiguration);
		}
	}

	[Export(typeof(IFactory<ITerminateRequest>))]
	class TerminateRequestExportFactory : TerminateRequestConfiguredFactory, IFactory<ITerminateRequest>
	{
		public virtual ITerminateRequest CreateInstance()
		{
			return CreateConfiguredTerminateRequest();
		}
	}
}
