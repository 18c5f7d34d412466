/*
 * Converts between UTC and TimeZone, which defaults to the machine's local zone. Each method
 * resets the input's Kind first, so ConvertFromUtc treats any value as UTC.
 */
using System;






    public class LocalTimeConverter
    {
        public LocalTimeConverter(TimeZoneInfo timeZone)
        {
            TimeZone = timeZone;
        }

        public LocalTimeConverter()
            : this(TimeZoneInfo.Local)
        {
        }

        public TimeZoneInfo TimeZone { get; set; }

        public DateTime ConvertFromUtc(DateTime dateTime)
        {
            dateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
            return TimeZoneInfo.ConvertTimeFromUtc(dateTime, TimeZone);
        }

        public DateTime ConvertToUtc(DateTime dateTime)
        {
            // Treats the value as wall-clock time in TimeZone; a Local or Utc Kind could make
            // ConvertTimeToUtc throw for a non-matching zone.
            dateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Unspecified);
            return TimeZoneInfo.ConvertTimeToUtc(dateTime, TimeZone);
        }
    }
