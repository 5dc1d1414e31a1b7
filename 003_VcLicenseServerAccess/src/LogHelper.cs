/*
 * Writes Windows event log entries under the single source given at construction, mapping callers'
 * ids into bands: information adds 10000, warning 20000 and error 30000. The Parse methods expect
 * messages shaped "id: text" and use the embedded id in place of the caller's baseId. Otherwise
 * they keep baseId and prefix the text with "Unexpected error: ". The Try wrappers run a delegate
 * and log any exception through ParseError, then either rethrow it or return false.
 */
using System.Diagnostics;

namespace VcLicenseServerAccess
{
    using System;

    class LogHelper
    {
        private string _logSource;

        public LogHelper(string logSource)
        {
            _logSource = logSource;
        }

        public void LogInformation(int eventId, string message)
        {
            // For example, eventId 5 is logged as 10005.
            LogEvent(eventId + 10000, message, EventLogEntryType.Information);
        }

        public void LogError(int eventId, string message)
        {
            LogEvent(eventId + 30000, message, EventLogEntryType.Error);
        }

        public void LogWarning(int eventId, string message)
        {
            LogEvent(eventId + 20000, message, EventLogEntryType.Warning);
        }

        public void ParseError(int baseId, string message)
        {
            var parsedError = ParseErrorString(baseId, message);
            // For example, "42: disk full" is logged as id 30042 with the text "disk full". The
            // parsed id replaces baseId instead of being added to it.
            LogEvent(parsedError.Item1 + 30000, parsedError.Item2, EventLogEntryType.Error);
        }

        public void ParseWarning(int baseId, string message)
        {
            var parsedError = ParseErrorString(baseId, message);
            LogEvent(parsedError.Item1 + 20000, parsedError.Item2, EventLogEntryType.Warning);
        }

        public void ParseError(int baseId, Exception ex)
        {
            var parsedError = ParseErrorString(baseId, ex.Message);

            // if the exception wasn't parsed, log the stack trace
            var fullMessage = parsedError.Item1 == baseId ? ex.ToString() : parsedError.Item2;
            // A message that parses to an id equal to baseId, such as "7: x" with baseId 7, is
            // also logged with the full exception text.
            LogEvent(parsedError.Item1 + 30000, fullMessage, EventLogEntryType.Error);
        }

        public void ParseWarning(int baseId, Exception ex)
        {
            var parsedError = ParseErrorString(baseId, ex.Message);
            // Unlike ParseError, this never logs the exception's stack trace.
            LogEvent(parsedError.Item1 + 20000, parsedError.Item2, EventLogEntryType.Warning);
        }

        /// <summary>
        /// A null or empty string from operation counts as success. Any other text is logged under
        /// failureMessage on a new line and returned so the caller can act on it.
        /// </summary>
        public string LogOperation(int baseId, string successMessage, string failureMessage, Func<string> operation)
        {
            string errorMsg = operation();

            if (string.IsNullOrEmpty(errorMsg))
            {
                LogInformation(baseId, successMessage);
            }
            else
            {
                LogError(baseId, failureMessage + "\n" + errorMsg);
            }

            return errorMsg;
        }

        public void TryOperation(int baseId, Action operation)
        {
            try
            {
                operation();
            }
            catch (Exception ex)
            {
                ParseError(baseId, ex);
                // The bare throw rethrows the original exception with its stack trace intact.
                throw;
            }
        }

        public bool TryOperationNoThrow(int baseId, Action operation)
        {
            try
            {
                operation();
                return true;
            }
            catch (Exception ex)
            {
                ParseError(baseId, ex);
                return false;
            }
        }

        public T TryOperation<T>(int baseId, Func<T> operation)
        {
            try
            {
                return operation();
            }
            catch (Exception ex)
            {
                ParseError(baseId, ex);
                throw;
            }
        }

        void LogEvent(int eventId, string message, EventLogEntryType type)
        {
            // EventLog.WriteEntry throws ArgumentException for ids outside 0 to 65535. For
            // example, a parsed id of 40000 becomes 70000 in the error band and throws here.
            EventLog.WriteEntry(_logSource, message, type, eventId);
        }

        private static Tuple<int, string> ParseErrorString(int baseId, string errMsg)
        {
            int id;
            string shortMsg;

            // A count of 2 splits only at the first colon, so "12: a: b" yields "12" and " a: b",
            // while text without a colon yields one part and falls back to baseId.
            string[] errMsgParts = errMsg.Split(new[] { ':' }, 2);

            if (errMsgParts.Length == 2)
            {
                // Trim accepts padding such as " 12 ". A non-numeric prefix such as "Path: C"
                // falls back and keeps the whole original message.
                if (Int32.TryParse(errMsgParts[0].Trim(), out id))
                {
                    shortMsg = errMsgParts[1].TrimStart();
                }
                else
                {
                    id = baseId;
                    shortMsg = "Unexpected error: " + errMsg;
                }
            }
            else
            {
                id = baseId;
                shortMsg = "Unexpected error: " + errMsg;
            }

            return new Tuple<int, string>(id, shortMsg);
        }
    }
}
