/*
 * Adds to the time range and object count of SearchParams an area, size and proportion limits, a
 * direction, a frame part type, per-channel settings and optional tracker and indexator settings.
 * The area is stored as a float RectangleF and exposed as a WPF Rect, so values set through place
 * are rounded to float precision.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using Gardalor.Search;

namespace Gardalor.Archiving.InteractiveSearch
{
    [Serializable]
    [GardalorSerializable]
    public class InteractiveSearchParams : SearchParams
    {

        /// <summary>
        /// The getter builds a new Rect on each read, so changing the returned value leaves the
        /// stored area unchanged.
        /// </summary>
        public Rect place
        {
            get
            {
                return new Rect(placeF.Left, placeF.Top, placeF.Width, placeF.Height);
            }
            set
            {
                placeF = new RectangleF((float)value.Left, (float)value.Top, (float)value.Width, (float)value.Height);
            }
        }
        RectangleF placeF;
        public double minSizeW;
        public double maxSizeW;
        public double minSizeH;
        public double maxSizeH;
        public bool forward;
        public double? proportionMin;
        public double? proportionMax;
        public FramePartType FramePartType;

        public bool loadIndexes;
        public List<InteractiveSearchChannelParams> ChannelParams;
        public TrackerSearchParams TrackerSearchParams;
        public IndexatorSearchParams IndexatorParams;

        /// <summary>
        /// ChannelParams is not set here and stays null.
        /// </summary>
        public InteractiveSearchParams(FramePartType framePartType, DateTime fromTime, DateTime toTime, Rect place, double minSizeW, double maxSizeW,
            double minSizeH, double maxSizeH, int objectsNum, double? proportionMin, double? proportionMax, bool forward, bool loadIndexes,
            TrackerSearchParams trackerParams, IndexatorSearchParams indexatorParams)
            : base(fromTime, toTime, objectsNum)
        {
            FramePartType = framePartType;
            this.place = place;
            this.minSizeW = minSizeW;
            this.maxSizeW = maxSizeW;
            this.minSizeH = minSizeH;
            this.maxSizeH = maxSizeH;
            this.proportionMin = proportionMin;
            this.proportionMax = proportionMax;
            this.forward = forward;
            this.loadIndexes = loadIndexes;
            TrackerSearchParams = trackerParams;
            IndexatorParams = indexatorParams;
        }

        /// <summary>
        /// Base and scalar fields go through the main constructor with null tracker and indexator
        /// settings. Those are then replaced by new copies when present, and ChannelParams gets a
        /// new list holding the same elements, staying null when the source's is null.
        /// </summary>
        public InteractiveSearchParams(InteractiveSearchParams param)
            : this(param.FramePartType, param.fromTime, param.toTime, param.place, param.minSizeW, param.maxSizeW, param.minSizeH,
                   param.maxSizeH, param.objectsNum, param.proportionMin, param.proportionMax, param.forward, param.loadIndexes, null, null)
        {
            if (param.TrackerSearchParams != null)
            {
                TrackerSearchParams = new TrackerSearchParams(param.TrackerSearchParams);
            }
            if (param.IndexatorParams != null)
            {
                IndexatorParams = new IndexatorSearchParams(param.IndexatorParams);
            }
            if (param.ChannelParams != null)
            {
                ChannelParams = new List<InteractiveSearchChannelParams>(param.ChannelParams);
            }
        }
    }
}
