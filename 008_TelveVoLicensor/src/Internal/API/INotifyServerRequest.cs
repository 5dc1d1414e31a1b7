/*
 * A request that exposes a string-to-string parameter dictionary.
 */
using System.Collections.Generic;

namespace TelveVo.Licensor.Internal.API {
	internal interface INotifyServerRequest : IRequest {
		System.Collections.Generic.Dictionary<string, string> Parameters { get; }
	}
}
