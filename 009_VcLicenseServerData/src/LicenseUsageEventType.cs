namespace VcLicenseServerData
{
    public enum LicenseUsageEventType
    {
        Acquire,
        Refresh,
        Release,
        Failure,
        CommuteCheckout,
        CommuteCheckin
    }
}
