/*
 * Converts a DateTimeOffset to milliseconds since the Unix epoch in UTC, rounded to a whole
 * number, so one second after the epoch gives 1000.
 */

namespace System
{
    public static class DateTimeExtensions
    {
        public static long ToUnixTime(this DateTimeOffset dt)
        {
            DateTimeOffset utcEpochStart = new DateTimeOffset(1970, 1, 1, 0, 0, 0, 0, TimeSpan.Zero);
            return Convert.ToInt64((dt - utcEpochStart).TotalMilliseconds);
        }
    }
}
