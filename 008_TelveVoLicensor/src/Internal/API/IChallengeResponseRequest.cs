/*
 * A request that takes a challenge string and exposes the resulting response as read-only.
 */
using System;

namespace TelveVo.Licensor.Internal.API
{
	internal interface IChallengeResponseRequest : IRequest
	{
		string Response { get; }
		String Challenge { get; set; }
	}
}
