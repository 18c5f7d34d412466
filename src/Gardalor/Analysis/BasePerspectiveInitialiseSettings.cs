using System;
using System.Windows;

namespace Gardalor.Analysis
{
    /// <summary>
    /// The perspective of a channel's picture from two screens of known height: their bottom points
    /// (X, Y) and heights (H), relative to the frame (Y from the bottom edge). SetSettings fills
    /// them from screen coordinates.
    /// </summary>
    [Serializable]
    public abstract class BasePerspectiveInitialiseSettings
    {
        protected BasePerspectiveInitialiseSettings() { }

        protected BasePerspectiveInitialiseSettings(Size frameSize,
            Point screenStartPoint1, double screenH1, Point screenStartPoint2, double screenH2)
        {
            SetSettings(frameSize, screenStartPoint1, screenH1, screenStartPoint2, screenH2);
        }

        public double X1 { get; set; }

        public double Y1 { get; set; }

        public double H1 { get; set; }

        public double X2 { get; set; }

        public double Y2 { get; set; }

        public double H2 { get; set; }

        public abstract void SetSettings(Size frameSize, Point screenStartPoint1, double screenH1, Point screenStartPoint2, double screenH2);
    }
}
