namespace VcLicenseServerData
{
    /// <summary>
    /// What the bootstrapper found when it last loaded the stored license codes.
    /// </summary>
    public class BootstrapperInfo
    {
        public bool IsComputerIdMismatchDetected { get; set; }
    }
}
