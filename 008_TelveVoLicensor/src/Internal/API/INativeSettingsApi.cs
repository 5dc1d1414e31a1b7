/*
 * Native settings: the timeout, the trace file and level, and the server address and port to
 * contact.
 */
using System;

namespace TelveVo.Licensor.Internal.API
{
	internal interface INativeSettingsApi
	{
		void SetTimeoutInterval(int timeoutInterval);
		void SetTraceFile(String path);
		void SetTraceLevel(int traceLevel);
		void SetContactServer(String serverAddress, int serverPort);
	}
}
