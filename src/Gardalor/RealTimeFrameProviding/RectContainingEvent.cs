using System;
using System.Windows;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// An event about an area of the frame: Rect, in the frame's relative coordinates, is saved as
    /// its four fields 0 to 3; subclasses number their own fields from 4.
    /// </summary>
    [Serializable]
    public abstract class RectContainingEvent : RawEvent
    {
        [EventFieldSaveableOrScenariesUsable(0, false)]
        public double Left;

        [EventFieldSaveableOrScenariesUsable(1, false)]
        public double Top;

        [EventFieldSaveableOrScenariesUsable(2, false)]
        public double Width;

        [EventFieldSaveableOrScenariesUsable(3, false)]
        public double Height;

        public Rect Rect
        {
            get { return Width < 0 || Height < 0 ? Rect.Empty : new Rect(Left, Top, Width, Height); }
            set
            {
                Left = value.IsEmpty ? 0 : value.X;
                Top = value.IsEmpty ? 0 : value.Y;
                Width = value.IsEmpty ? 0 : value.Width;
                Height = value.IsEmpty ? 0 : value.Height;
            }
        }
    }
}
