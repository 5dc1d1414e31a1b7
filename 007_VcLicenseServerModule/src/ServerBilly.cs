namespace VcLicenseServerModule
{
    /// <summary>
    /// The name under which product keys and licence files of the online licence service are kept
    /// (ProductKeysRow.LicenseServer, the stored licence file).
    /// </summary>
    public static class ServerBilly
    {
        public const string NewLicenseServer = nameof(LicenseServers.LicenseTelvevoNet);
    }
}
