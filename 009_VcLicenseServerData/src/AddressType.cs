namespace VcLicenseServerData
{
    /// <summary>
    /// What an address text holds. The valid kinds come last, from AddressHelper.ParseResult.Valid
    /// on.
    /// </summary>
    public enum AddressType
    {
        Unrecognized,
        Empty,
        IPv4,
        IPv6
    }
}
