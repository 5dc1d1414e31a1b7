/*
 * A request that takes a license code and exposes its computed hash as a read-only string.
 */
using System;

namespace TelveVo.Licensor.Internal.API
{
	internal interface ICalculateCodeHashRequest : IRequest
	{
		string Hash { get; }
        String LicenseCode { get; set; }
	}
}
