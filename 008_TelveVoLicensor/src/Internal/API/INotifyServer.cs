/*
 * Server notifications for borrowed and returned features, passed as one string, with a number of
 * days for borrows.
 */
using System;

namespace TelveVo.Licensor.Internal.API
{
    internal interface INotifyServer
    {
        void NotifyBorrow( String features, int days );
        void NotifyReturn( String features );
    }
}
