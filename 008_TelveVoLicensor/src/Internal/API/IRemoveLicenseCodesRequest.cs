/*
 * Request contract that carries the license entries to remove as codes.
 */
namespace TelveVo.Licensor.Internal.API
{
    using System.Collections.Generic;

    internal interface IRemoveLicenseCodesRequest : IRequest
    {
        IEnumerable<ILicenseInfo> CodesToRemove { get; set; }
    }
}
