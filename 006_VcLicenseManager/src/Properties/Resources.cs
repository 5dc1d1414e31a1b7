using System.Resources;

namespace VcLicenseManager.Properties
{
    /// <summary>
    /// The strings of Resources.resx: the notification scripts and event queries ScheduleHelper
    /// hands to PowerShell and the Task Scheduler.
    /// </summary>
    internal static class Resources
    {
        private static readonly ResourceManager ResourceManager = new ResourceManager("VcLicenseManager.Properties.Resources", typeof(Resources).Assembly);

        /// <summary>
        /// Run once as SYSTEM with $secretKey and $folder set: stores the key, protected for
        /// SYSTEM, as key.dat in the folder.
        /// </summary>
        internal static string SyncKey => ResourceManager.GetString(nameof(SyncKey));

        /// <summary>
        /// Event-trigger queries over the servers' event sources; #VAR# is the major version.
        /// </summary>
        internal static string EventSubscriptionErrors => ResourceManager.GetString(nameof(EventSubscriptionErrors));
        internal static string EventSubscriptionWarnings => ResourceManager.GetString(nameof(EventSubscriptionWarnings));
        internal static string EventSubscriptionAll => ResourceManager.GetString(nameof(EventSubscriptionAll));

        /// <summary>
        /// Run as SYSTEM with $folder, $entryType, $recipient, $sender, $smtpServer, $smtpPort,
        /// $useSsl, $login and $encryptedPassword set: mails the events since LastEventTime.dat.
        /// </summary>
        internal static string EmailNewEvents => ResourceManager.GetString(nameof(EmailNewEvents));
    }
}
