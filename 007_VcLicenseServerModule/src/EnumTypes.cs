using System;

namespace VcLicenseServerModule
{
    public enum BatchOperation
    {
        Activate,
        Deactivate,
        Renew
    }

    internal enum CodeType
    {
        Activation,
        Renewal
    }

    public enum DeactivationConfirmationMode
    {
        Deactivation,
        Renewal
    }

    public enum ErrorLevel
    {
        Information,
        Warning,
        Error
    }

    [Flags]
    public enum FeatureActivationTypes
    {
        None = 0x00,
        Normal = 0x01,
        Trial = 0x02,
        /// <summary>
        /// Both equals Normal | Trial (0x01 | 0x02); a further flag needs the next free bit, 0x04.
        /// </summary>
        Both = 0x03,
    }

    [Flags]
    public enum LicenseServers
    {
        None = 0x00,
        PortalTelvevoNet = 0x01,
        LicenseTelvevoNet = 0x02,
        /// <summary>
        /// All must stay the OR of every server bit; adding 0x04 would make it 0x07.
        /// </summary>
        All = 0x03
    }

    public enum LicenseUsage
    {
        NotUsed = 0,
        UsedOverNetwork = 1,
        Commuted = 2
    }

    public enum RescanLevel
    {
        Quiet,
        Refresh,
        CycleConnection
    }

    public enum ServerState
    {
        NotTested,
        Connecting,
        Available,
        NotAvailable,
        SetupError,
        ComputerIdMismatchError
    }

    public enum SynchronizationMode
    {
        BasicSyncOnly,
        SyncAndDeleteCodes
    }
}
