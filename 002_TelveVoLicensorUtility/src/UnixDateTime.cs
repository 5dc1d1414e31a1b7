using System;



namespace TelveVo.Licensor.Utility
{
    /// <summary>
    /// Unix date time utilities.
    /// </summary>
    public class UnixDateTime
    {
        /// <summary>
        /// Time at the Unix epoch.
        /// </summary>
        public static readonly DateTime Epoch = new DateTime(
            1970, 1, 1, 0, 0, 0,
            DateTimeKind.Utc);
        /// <summary>
        /// Converts a Unix date to .Net <c>DateTime</c> structure.
        /// </summary>
        /// <param name="unixDate">Unix date</param>
        /// <returns>.Net datetime interpretation</returns>
        public static DateTime Decode(int unixDate)
        {
            // Int seconds reach only about 68 years either side of the epoch. The result has
            // DateTimeKind.Utc.
            return Epoch.AddSeconds(unixDate);
        }
        /// <summary>
        /// Converts a Unix date to .Net <c>DateTime</c> structure.
        /// </summary>
        /// <param name="unixDate">Unix date</param>
        /// <returns>.Net datetime interpretation</returns>
        public static DateTime Decode(long unixDate)
        {
            return Epoch.AddSeconds(unixDate);
        }
        /// <summary>
        /// Converts .Net time to Unix date.
        /// </summary>
        /// <param name="date">.Net date</param>
        /// <returns>Unix date for the time</returns>
        public static long Encode(DateTime date)
        {
            // DateTime subtraction ignores Kind, so a local time is read as if it were UTC. The
            // cast truncates toward zero, so -1.5 s gives -1.
            return (long) (date - Epoch).TotalSeconds;
        }
        /// <summary>
        /// Does nothing.
        /// </summary>
        public UnixDateTime()
        {
            // Does nothing.
        }
    }
}
