namespace VcLicenseServerData
{
    /// <summary>
    /// The network license server as its access plug-in reports it.
    /// </summary>
    public class LicenseServerInfo
    {
        public string ExePath { get; set; }
        public string ComputerId { get; set; }
    }
}
