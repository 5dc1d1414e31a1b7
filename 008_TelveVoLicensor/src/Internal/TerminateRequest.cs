/*
 * A request whose DoRequest hook, run through the Request base, calls Terminate on the
 * configuration given to its constructor; the constructor only stores it.
 */
using TelveVo.Licensor.Internal.API;
using System.ComponentModel.Composition;

namespace TelveVo.Licensor.Internal
{
	class TerminateRequest : Request, ITerminateRequest
	{
		private ILicensorConfiguration _licensorConfiguration;

		public TerminateRequest(ILicensorConfiguration licensorConfiguration)
		{
			bool constructionSucceeded = false;
			try
			{
				_licensorConfiguration = licensorConfiguration;
				constructionSucceeded = true;
			}
			finally
			{
				if (!constructionSucceeded)
					Dispose(true);
			}
		}

		protected override void DoRequest()
		{
			_licensorConfiguration.Terminate();
		}
	}
}
