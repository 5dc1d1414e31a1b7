/*
 * Request contract taking a permission ticket and the affected features, plus a callback that
 * receives a confirmation ticket string.
 */
namespace TelveVo.Licensor.Internal.API
{
    using System;

    internal interface IRevokeByPermissionRequest : IRequest
    {
        string PermissionTicket { get; set; }
        FeatureEntry[] AffectedFeatures { get; set; }
        Action<string> StoreConfirmationTicket { get; set; }
    }
}
