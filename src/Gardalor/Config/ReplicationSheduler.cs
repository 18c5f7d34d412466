/*
 * Holds a serializable replication schedule: an on/off flag, limits on the days before and hours
 * after replication and on how long a run may last, one shared start time with seven day flags,
 * and seven per-day start time and duration pairs. The three limit setters clamp input into fixed
 * ranges, while every other setter stores its value unchanged. After deserialization, a hook
 * restores the default start time and duration for any per-day pair whose start time came back
 * unset.
 */
using System;

namespace Gardalor.Config
{
    [Serializable]
    [GardalorSerializable]
    public class ReplicationSheduler
    {
        /// <summary>
        /// Defaults to true, so a new schedule is enabled until IsActive is cleared.
        /// </summary>
        private bool isActive = true;

        /// <summary>
        /// Shared lower bound for all three clamped limits; zero, negatives and anything below 0.1
        /// are raised to 0.1.
        /// </summary>
        private const double MinDaysOrHours = 0.1;
        /// <summary>
        /// Upper bound for the two day and hour limits; MaxDurationInHoursD uses the tighter
        /// 24-hour cap instead.
        /// </summary>
        private const double MaxDaysOrHours = 99999;
        /// <summary>
        /// Caps a single run at one day, so setting MaxDurationInHoursD to 30 stores 24.
        /// </summary>
        private const double MaxDurationInHours = 24;
        private double maxDaysBeforeReplicationD = 14;
        private double minHoursAfterReplicationD = 0.2;
        private double maxDurationInHoursD = 8;
        /// <summary>
        /// Default shared start is 23:00 local time; each per-day start below and the
        /// deserialization hook reuse this same value.
        /// </summary>
        private DateTime startTime = new DateTime(2011, 6, 2, 23, 0, 0, DateTimeKind.Local);
        /// <summary>
        /// All seven day flags default to true, so a new schedule covers every day until some are
        /// cleared.
        /// </summary>
        private bool isDay1 = true;
        private bool isDay2 = true;
        private bool isDay3 = true;
        private bool isDay4 = true;
        private bool isDay5 = true;
        private bool isDay6 = true;
        private bool isDay7 = true;
        /// <summary>
        /// Optional, so a stream without this field still deserializes and leaves it false.
        /// </summary>
        [System.Runtime.Serialization.OptionalField]
        private bool isReplicateEvents = false;
        /// <summary>
        /// Defaults to false; this class only stores it and exposes it through
        /// IsNotOneShedulerForAllDaysOfWeak.
        /// </summary>
        private bool isNotOneShedulerForAllDaysOfWeak = false;
        /// <summary>
        /// Each per-day duration starts at 8 hours and each per-day start at 23:00, matching the
        /// shared pair.
        /// </summary>
        private double maxDurationInHoursD1 = 8;
        private DateTime startTime1 = new DateTime(2011, 6, 2, 23, 0, 0, DateTimeKind.Local);
        private double maxDurationInHoursD2 = 8;
        private DateTime startTime2 = new DateTime(2011, 6, 2, 23, 0, 0, DateTimeKind.Local);
        private double maxDurationInHoursD3 = 8;
        private DateTime startTime3 = new DateTime(2011, 6, 2, 23, 0, 0, DateTimeKind.Local);
        private double maxDurationInHoursD4 = 8;
        private DateTime startTime4 = new DateTime(2011, 6, 2, 23, 0, 0, DateTimeKind.Local);
        private double maxDurationInHoursD5 = 8;
        private DateTime startTime5 = new DateTime(2011, 6, 2, 23, 0, 0, DateTimeKind.Local);
        private double maxDurationInHoursD6 = 8;
        private DateTime startTime6 = new DateTime(2011, 6, 2, 23, 0, 0, DateTimeKind.Local);
        private double maxDurationInHoursD7 = 8;
        private DateTime startTime7 = new DateTime(2011, 6, 2, 23, 0, 0, DateTimeKind.Local);
        private string maxDurationInHours = "6";
        private string maxDaysBeforeReplication = "7";
        private string minHoursAfterReplication = "2";

        public bool IsActive
        {
            get { return this.isActive; }
            set { this.isActive = value; }
        }

        public bool IsReplicateEvents
        {
            get { return this.isReplicateEvents; }
            set { this.isReplicateEvents = value; }
        }
        public double MaxDaysBeforeReplicationD
        {
            get { return maxDaysBeforeReplicationD; }
            set
            {
                // Clamps into 0.1 to 99999: 0.05 becomes 0.1, 150000 becomes 99999, and 14 stays
                // 14. NaN fails both comparisons and is stored unchanged.
                double ret;
                if (value < MinDaysOrHours) ret = MinDaysOrHours;
                else if (value > MaxDaysOrHours) ret = MaxDaysOrHours;
                else ret = value;
                this.maxDaysBeforeReplicationD = ret;
            }
        }

        public double MinHoursAfterReplicationD
        {
            get { return minHoursAfterReplicationD; }
            set
            {
                double ret;
                // Same range as MaxDaysBeforeReplicationD, so 0 is stored as 0.1.
                if (value < MinDaysOrHours) ret = MinDaysOrHours;
                else if (value > MaxDaysOrHours) ret = MaxDaysOrHours;
                else ret = value;
                this.minHoursAfterReplicationD = ret;
            }
        }
        public double MaxDurationInHoursD
        {
            get { return maxDurationInHoursD; }
            set
            {
                double ret;
                // Clamps into 0.1 to 24 rather than the wider range: -1 becomes 0.1, 30 becomes
                // 24, and 8 stays 8.
                if (value < MinDaysOrHours) ret = MinDaysOrHours;
                else if (value > MaxDurationInHours) ret = MaxDurationInHours;
                else ret = value;
                this.maxDurationInHoursD = ret;
            }
        }
        /// <summary>
        /// Stored as given, with no check on its date or kind.
        /// </summary>
        public DateTime StartTime
        {
            get { return this.startTime; }
            set { this.startTime = value; }
        }

        public bool IsDay1
        {
            get { return this.isDay1; }
            set { this.isDay1 = value; }
        }

        public bool IsDay2
        {
            get { return this.isDay2; }
            set { this.isDay2 = value; }
        }

        public bool IsDay3
        {
            get { return this.isDay3; }
            set { this.isDay3 = value; }
        }

        public bool IsDay4
        {
            get { return this.isDay4; }
            set { this.isDay4 = value; }
        }

        public bool IsDay5
        {
            get { return this.isDay5; }
            set { this.isDay5 = value; }
        }

        public bool IsDay6
        {
            get { return this.isDay6; }
            set { this.isDay6 = value; }
        }

        public bool IsDay7
        {
            get { return this.isDay7; }
            set { this.isDay7 = value; }
        }

        public bool IsNotOneShedulerForAllDaysOfWeak
        {
            get { return this.isNotOneShedulerForAllDaysOfWeak; }
            set { this.isNotOneShedulerForAllDaysOfWeak = value; }
        }
        
        /// <summary>
        /// Unlike MaxDurationInHoursD, this setter stores any value, including negatives or values
        /// above 24, and the same holds for days 2 to 7.
        /// </summary>
        public double MaxDurationInHoursD1
        {
            get { return this.maxDurationInHoursD1; }
            set { this.maxDurationInHoursD1 = value; }
        }

        public DateTime StartTime1
        {
            get { return this.startTime1; }
            set { this.startTime1 = value; }
        }

        public double MaxDurationInHoursD2
        {
            get { return this.maxDurationInHoursD2; }
            set { this.maxDurationInHoursD2 = value; }
        }

        public DateTime StartTime2
        {
            get { return this.startTime2; }
            set { this.startTime2 = value; }
        }

        public double MaxDurationInHoursD3
        {
            get { return this.maxDurationInHoursD3; }
            set { this.maxDurationInHoursD3 = value; }
        }

        public DateTime StartTime3
        {
            get { return this.startTime3; }
            set { this.startTime3 = value; }
        }

        public double MaxDurationInHoursD4
        {
            get { return this.maxDurationInHoursD4; }
            set { this.maxDurationInHoursD4 = value; }
        }

        public DateTime StartTime4
        {
            get { return this.startTime4; }
            set { this.startTime4 = value; }
        }

        public double MaxDurationInHoursD5
        {
            get { return this.maxDurationInHoursD5; }
            set { this.maxDurationInHoursD5 = value; }
        }

        public DateTime StartTime5
        {
            get { return this.startTime5; }
            set { this.startTime5 = value; }
        }

        public double MaxDurationInHoursD6
        {
            get { return this.maxDurationInHoursD6; }
            set { this.maxDurationInHoursD6 = value; }
        }

        public DateTime StartTime6
        {
            get { return this.startTime6; }
            set { this.startTime6 = value; }
        }

        public double MaxDurationInHoursD7
        {
            get { return this.maxDurationInHoursD7; }
            set { this.maxDurationInHoursD7 = value; }
        }

        public DateTime StartTime7
        {
            get { return this.startTime7; }
            set { this.startTime7 = value; }
        }
        
        /// <summary>
        /// Runs after the formatter has filled the fields. Formatter deserialization does not run
        /// field initializers, so a per-day start time that the stream did not set stays at
        /// DateTime.MinValue. Each such day gets the 23:00 default start and the 8-hour duration
        /// back, while a day whose start time was stored keeps its stored duration.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
        {
            if (this.startTime1 == DateTime.MinValue)
            {
                // Start and duration are reset as a pair, so this day's duration is overwritten
                // even if the stream carried one.
                this.startTime1 = new DateTime(2011, 6, 2, 23, 0, 0, DateTimeKind.Local);
                this.maxDurationInHoursD1 = 8;
            }
            if (this.startTime2 == DateTime.MinValue)
            {
                this.startTime2 = new DateTime(2011, 6, 2, 23, 0, 0, DateTimeKind.Local);
                this.maxDurationInHoursD2 = 8;
            }
            if (this.startTime3 == DateTime.MinValue)
            {
                this.startTime3 = new DateTime(2011, 6, 2, 23, 0, 0, DateTimeKind.Local);
                this.maxDurationInHoursD3 = 8;
            }
            if (this.startTime4 == DateTime.MinValue)
            {
                this.startTime4 = new DateTime(2011, 6, 2, 23, 0, 0, DateTimeKind.Local);
                this.maxDurationInHoursD4 = 8;
            }
            if (this.startTime5 == DateTime.MinValue)
            {
                this.startTime5 = new DateTime(2011, 6, 2, 23, 0, 0, DateTimeKind.Local);
                this.maxDurationInHoursD5 = 8;
            }
            if (this.startTime6 == DateTime.MinValue)
            {
                this.startTime6 = new DateTime(2011, 6, 2, 23, 0, 0, DateTimeKind.Local);
                this.maxDurationInHoursD6 = 8;
            }
            if (this.startTime7 == DateTime.MinValue)
            {
                this.startTime7 = new DateTime(2011, 6, 2, 23, 0, 0, DateTimeKind.Local);
                this.maxDurationInHoursD7 = 8;
            }
        }
    }
}
