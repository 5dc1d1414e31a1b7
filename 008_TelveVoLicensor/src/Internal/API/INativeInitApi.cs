/*
 * The native module lifecycle: one call to initialize and one to finalize.
 */
using System.Security;

namespace TelveVo.Licensor.Internal.API
{
	internal interface INativeInitApi
	{
		void InitializeModule();
		void FinalizeModule();
	}
}
