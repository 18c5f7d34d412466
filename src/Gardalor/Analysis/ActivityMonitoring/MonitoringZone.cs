/*
 * Describes one activity-monitoring zone: its inactive-time threshold, current activity level and
 * state, smoothing factor, and the bounding box and pixel count of its mask. InactiveTime is kept
 * within 10 seconds to 8 hours. InitZone must be called with the frame size before ZoneRect and
 * ZoneArea are filled in. It first builds the pixel map through the base class, then scans that
 * map.
 */
using System;
using System.Windows;
using GUISDK;
using Localization;

namespace Gardalor.Analysis.ActivityMonitoring
{
	[Serializable]
	public class MonitoringZone : ZoneBase
	{
		#region Constants

		public static readonly TimeSpan MaxInactiveTime = new TimeSpan(8, 0, 0);
		public static readonly TimeSpan MinInactiveTime = new TimeSpan(0, 0, 10);

		public static readonly TimeSpan DefaultInactiveTime = new TimeSpan(0, 1, 0);

		#endregion

		/// <summary>
		/// This is the backing field of InactiveTime. Only the default constructor writes it
		/// without clamping, and then only with the in-range 1 minute default.
		/// </summary>
		private TimeSpan _timeSpan;
        private Rect _zoneRect;

        public double ZoneArea; 
        public double Activity;
        private Activity _activityState;
        public double Alpha;

        /// <summary>
        /// These levels are fractions. DefaultActiveLevel (0.5) is the starting Activity of every
        /// new zone.
        /// </summary>
        public const double LowActiveLevel = 0.1; 
        public const double InactiveLevel = 0.03; 
        public const double DefaultActiveLevel = 0.5; 
        public const double DefaultAlpha = 0.001; 
        public const double AreaKoef = 10;
        public const double AlphaMin = 0.0;
        public const double AlphaMax = 0.5;

		public TimeSpan InactiveTime
		{
			get { return _timeSpan; }
			// Values are clamped here: 5 seconds becomes 10 seconds, and 9 hours becomes 8 hours.
			set { _timeSpan = SetVal(value, MinInactiveTime, MaxInactiveTime); }
		}

        public Activity ActivityState
	    {
	        get { return _activityState; }
            set { _activityState = value;}
	    }

        public Rect ZoneRect
	    {
            get { return _zoneRect; }
            set { _zoneRect = value; }
	    }

        /// <summary>
        /// Order matters: the pixel map is built for this width and height first, then scanned for
        /// the box and area.
        /// </summary>
        public void InitZone(int width, int height)
        {
            InitPixelMap(width, height);
            GetEnvelopeFrameAndArea(out _zoneRect, out ZoneArea);
        }

        /// <summary>
        /// Counts every pixel above zero as area and tracks the smallest and largest row and column
        /// among them. The box is returned as fractions of the map's width (dimension 1) and height
        /// (dimension 0).
        /// </summary>
        private void GetEnvelopeFrameAndArea(out Rect envelopeFrame, out double area)
        {
            // The minimum values start at the map size and the maximum values start at 0, so the
            // first set pixel replaces all four.
            int left = pixelMap.GetLength(1);
            int top = pixelMap.GetLength(0);
            int right = 0;
            int bottom = 0;
            area = 0;
            for (var row = 0; row < pixelMap.GetLength(0); row++)
            {
                for (var column = 0; column < pixelMap.GetLength(1); column++)
                {
                    if (pixelMap[row, column] > 0)
                    {
                        if(left > column)
                        {
                            left = column;
                        }

                        if(top > row)
                        {
                            top = row;
                        }

                        if(right < column)
                        {
                            right = column;
                        }

                        if(bottom < row)
                        {
                            bottom = row;
                        }

                        area = area + 1;
                    }
                }
            }

            // An empty mask leaves the starting values, which are reset here so the frame becomes
            // (0, 0, 1, 1) while area stays 0.
            if (left == pixelMap.GetLength(1))  left = 0;
            if (top == pixelMap.GetLength(0)) top = 0;
            if (right == 0) right = pixelMap.GetLength(1);
            if (bottom == 0) bottom = pixelMap.GetLength(0);

            // On a 100-wide map, set columns 10 to 29 give X = 10 / 100 = 0.1 and Width = (29 -
            // 10) / 100 = 0.19.
            envelopeFrame = new Rect((double)left / pixelMap.GetLength(1),
                                        (double)top / pixelMap.GetLength(0),
                                        (double)(right - left) / pixelMap.GetLength(1),
                                        (double)(bottom - top) / pixelMap.GetLength(0));

        }

        /// <summary>
        /// The default zone gets the localized default name plus " 1", a 1 minute inactive time,
        /// Active state, activity 0.5 and alpha 0.001. No map is passed to the base class.
        /// </summary>
        public MonitoringZone()
        {
            Name = Strings.Plugins.AbandonedObjectDetector.ZoneDefaultName + " 1";
            _timeSpan = DefaultInactiveTime;
            Activity = DefaultActiveLevel;
            _activityState = Analysis.ActivityMonitoring.Activity.Active;
            Alpha = DefaultAlpha;
        }

		// Конструктор с указанием времени
		public MonitoringZone(byte[,] map, string zoneName, TimeSpan nonActiveTime)
			: base(map)
		{
			Name = zoneName;
			// Assigned through the property, so the given time is clamped to the allowed range.
			InactiveTime = nonActiveTime;
            Activity = DefaultActiveLevel;
            _activityState = Analysis.ActivityMonitoring.Activity.Active;
            Alpha = DefaultAlpha;
		}

		/// <summary>
		/// Limits the value to the inclusive range [minVal, maxVal]; the boundary values themselves
		/// pass through unchanged.
		/// </summary>
		private static TimeSpan SetVal(TimeSpan proposalVal, TimeSpan minVal, TimeSpan maxVal)
		{
			if (proposalVal > maxVal)
				return maxVal;
			if (proposalVal < minVal)
				return minVal;
			return proposalVal;
		}
	}
}
