using System;

namespace VcLicenseServerModule
{
    public enum BatchOperation
    {
        Activate,
        Deactivate,
        Renew,
        /// <summary>
        /// The renewal program's name for Renew.
        /// </summary>
        RenewOnline = Renew
    }

    internal enum CodeType
    {
        Activation,
        Renewal
    }

    public enum DeactivationConfirmationMode
    {
        Deactivation,
        Renewal,
        // The callers' names: deactivating on its own (the confirmation goes to the licence
        // service), and deactivating old activations on the way to an activation or renewal (the
        // confirmation stays in the deactivation folder).
        Unchecked = Deactivation,
        Checked = Renewal,
        OfflineOnly = Renewal
    }

    public enum ErrorLevel
    {
        Information,
        Warning,
        Error,
        Info = Information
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
        Commuted = 2,
        Unused = NotUsed,
        UsedOnNetwork = UsedOverNetwork
    }

    public enum RescanLevel
    {
        Quiet,
        Refresh,
        CycleConnection,
        All = CycleConnection
    }

    public enum ServerState
    {
        NotTested,
        Connecting,
        Available,
        NotAvailable,
        SetupError,
        ComputerIdMismatchError,
        /// <summary>
        /// The license server's host process failed; the manager shows it as an error, unlike a
        /// server that is not running.
        /// </summary>
        HostFailed,
        // The names the renewal program and the manager use for the states above: a server that
        // is being checked or updated, running, not running (so only local, offline work is
        // possible), disabled or with failed modules (a setup error), or whose licence codes are
        // for another computer (missing here).
        Updating = Connecting,
        Running = Available,
        NotRunning = NotAvailable,
        Local = NotAvailable,
        Disabled = SetupError,
        ModulesFailed = SetupError,
        LicenseMissing = ComputerIdMismatchError
    }

    public enum SynchronizationMode
    {
        BasicSyncOnly,
        SyncAndDeleteCodes,
        /// <summary>
        /// After a batch of several keys.
        /// </summary>
        Auto = BasicSyncOnly,
        /// <summary>
        /// After a failed deactivation and on the user's command, when codes may have to go.
        /// </summary>
        Ask = SyncAndDeleteCodes
    }
}
