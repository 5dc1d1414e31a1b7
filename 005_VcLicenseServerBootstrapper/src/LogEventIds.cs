namespace VcLicenseServerBootstrapper
{
    /// <summary>
    /// Event log ids of the bootstrapper: 1xxxx information, 2xxxx warning, 3xxxx error.
    /// </summary>
    internal enum LogEventIds
    {
        BootstrapStarted = 15600,
        BootstrapCompleted = 15601,
        BootstrapFailedLicenseDeactivated = 25602,
        BootstrapFailedLicenseError = 25603,
        BootstrapFailedComputerIdMismatch = 35604,
        BootstrapFailedWhenReadingData = 35605,
        BootstrapFailedOtherError = 35606,
        BootstrapFailed = 35607,
    }
}
