/*
 * Request contract whose list of delinquent handles has only a getter, so callers fill or read
 * that list but cannot replace it.
 */
namespace TelveVo.Licensor.Internal.API
{
    using System.Collections.Generic;

    internal interface IUpdateLicensesRequest : IRequest
    {
        IList<DelinquentHandle> DelinquentHandles { get; }
    }
}
