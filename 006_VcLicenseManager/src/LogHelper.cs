/*
 * Writes entries to the Windows event log under the source StoragePaths.LicenseServerManagerName,
 * offsetting each event id by severity: 10000 for information, 20000 for warnings and 30000 for
 * errors. The string and exception overloads take their id from a message of the form "id: text"
 * via ParseError, and the two error overloads attach the full original text or exception as UTF-8
 * event data. LogOperation and LogAsyncOperation run a step that reports failure by returning a
 * non-empty string, log success or failure under the caller's base id, and hand that string back.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;
using VcLicenseServerData;

namespace VcLicenseManager
{
    internal static class LogHelper
    {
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

        public static void LogError(string message)
        {
            // For "42: disk full" this gives id 42 and text "disk full", logged as event 30042
            // with the unparsed string attached as data.
            var (eventId, parsedMessage) = ParseError(message);

            LogEvent(eventId + 30000, parsedMessage, EventLogEntryType.Error, message);
        }

        public static void LogError(Exception ex)
        {
            var (eventId, parsedMessage) = ParseError(ex.Message);

            LogEvent(eventId + 30000, parsedMessage, EventLogEntryType.Error, ex.ToString());
        }

        public static void LogWarning(Exception ex)
        {
            var (eventId, parsedMessage) = ParseError(ex.Message);

            // Unlike the error overloads, no event data is attached here.
            LogEvent(eventId + 20000, parsedMessage, EventLogEntryType.Warning);
        }

        public static async Task<string> LogAsyncOperation(int baseId, string successMessage, string failureMessage, 
                                                           Func<Task<string>> operation)
        {
            var error = await operation();
            // Null or empty means the operation succeeded; anything else is treated as its error
            // text.
            if (string.IsNullOrEmpty(error))
            {
                LogInformation(baseId, successMessage);
            }
            else
            {
                LogError(baseId, failureMessage + "\n" + error);
            }

            return error;
        }

        public static string LogOperation(int baseId, string successMessage, string failureMessage,
                                          Func<string> operation)
        {
            var error = operation();
            if (string.IsNullOrEmpty(error))
            {
                LogInformation(baseId, successMessage);
            }
            else
            {
                LogError(baseId, failureMessage + "\n" + error);
            }

            return error;
        }

        private static void LogEvent(int eventId, string message, EventLogEntryType type)
        {
            EventLog.WriteEntry(StoragePaths.LicenseServerManagerName, message, type, eventId);
        }

        private static void LogEvent(int eventId, string message, EventLogEntryType type, string data)
        {
            EventLog.WriteEntry(StoragePaths.LicenseServerManagerName, message, type, eventId, 0, Encoding.UTF8.GetBytes(data));
        }

        private static (int, string) ParseError(string errMsg)
        {
            // Splits on the first colon only, so any later colons stay in the message.
            string[] errParts = errMsg.Split(new[] { ':' }, 2);

            int eventId;
            string message;

            if (errParts.Length == 2)
            {
                if (int.TryParse(errParts[0].Trim(), out var anId))
                {
                    eventId = anId;
                    message = errParts[1].TrimStart();
                }
                else
                {
                    // Without a numeric prefix the whole text is kept behind "Unexpected error: "
                    // under the fallback id, so "disk full" logged as an error becomes event
                    // 35451.
                    eventId = 5451;
                    message = "Unexpected error: " + errMsg;
                }
            }
            else
            {
                eventId = 5451;
                message = "Unexpected error: " + errMsg;
            }
            return (eventId, message);
        }
    }
}
