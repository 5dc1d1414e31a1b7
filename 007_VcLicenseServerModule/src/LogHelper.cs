/*
 * Writes Windows event log entries under the module's source name. Numeric IDs from callers are
 * shifted into bands by severity, while exceptions supply their own ID from a leading "number:" in
 * their message, and error entries also carry the full exception text as UTF-8 data.
 */
using System;
using System.Diagnostics;
using System.Text;
using VcLicenseServerData;

namespace VcLicenseServerModule
{
    internal static class LogHelper
    {
        /// <summary>
        /// Event 12 is written as 10012; the warning and error overloads write 20012 and 30012.
        /// </summary>
        public static void LogInformation(int eventId, string message)
        {
            LogEvent(eventId + 10000, message, EventLogEntryType.Information);
        }

        public static void LogError(int eventId, string message)
        {
            LogEvent(eventId + 30000, message, EventLogEntryType.Error);
        }

        public static void LogWarning(int eventId, string message)
        {
            LogEvent(eventId + 20000, message, EventLogEntryType.Warning);
        }

        /// <summary>
        /// The parsed ID is used without a band offset, and ex.ToString() with its stack trace is
        /// attached as the entry's data.
        /// </summary>
        public static void LogError(Exception ex) {
            // Extract the Event ID from the exception message
            var exInfo = ParseError(ex.Message);
            LogEvent(exInfo.Item1, exInfo.Item2, EventLogEntryType.Error, ex.ToString());
        }

        public static void LogWarning(Exception ex) {
            // Extract the Event ID from the exception message
            var exInfo = ParseError(ex.Message);
            LogEvent(exInfo.Item1, exInfo.Item2, EventLogEntryType.Warning);
        }

        /// <summary>
        /// A null or empty result means success; any other text is logged as an error on a new line
        /// after failureMessage under the same baseId, and returned.
        /// </summary>
        public static string LogOperation(int baseId, string successMessage, string failureMessage, Func<string> operation)
        {
            var message = operation();
            if (string.IsNullOrEmpty(message)) {
                LogInformation(baseId, successMessage);
            } else {
                LogError(baseId, failureMessage + "\n" + message);
            }
            return message;
        }

        private static void LogEvent(int eventId, string message, EventLogEntryType type)
        {
            EventLog.WriteEntry(StoragePaths.LicenseServerModuleName, message, type, eventId);
        }

        private static void LogEvent(int eventId, string message, EventLogEntryType type, string data)
        {
            EventLog.WriteEntry(StoragePaths.LicenseServerModuleName, message, type, eventId, 0, Encoding.UTF8.GetBytes(data));
        }

        /// <summary>
        /// Splits at the first colon only: "5751: Network error occurred: x" gives ID 5751 and
        /// message "Network error occurred: x". No colon, or a prefix that is not an integer, falls
        /// back to ID 5354 with the whole original text kept after a 5354 prefix.
        /// </summary>
        private static Tuple<int, string> ParseError(string errMsg) {
            int eventId;
            string message;
            var errMsgParsed = errMsg.Split(new char[] { ':' }, 2);
            if (errMsgParsed.Length == 2) {
                if (int.TryParse(errMsgParsed[0].Trim(), out eventId)) {
                    message = errMsgParsed[1].TrimStart();
                }
                else {
                    eventId = 5354;
                    message = "5354: Unexpected error: " + errMsg;
                }
            }
            else {
                eventId = 5354;
                message = "5354: Unexpected error: " + errMsg;
            }
            return Tuple.Create(eventId, message);
        }
    }
}
