namespace VcLicenseServerData
{
    /// <summary>
    /// Read contexts may still write; a WriteAccess context also keeps every other WriteAccess
    /// context out while it is open.
    /// </summary>
    public enum AccessType
    {
        Read,
        WriteAccess
    }
}
