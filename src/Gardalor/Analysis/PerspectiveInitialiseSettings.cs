/*
 * Converts two on-screen marks, each given as a start point and a pixel height, into
 * frame-relative fractions held in the inherited X1, X2, Y1, Y2, H1 and H2, and converts them back
 * for any frame size. SetSettings first clamps the points into the frame, then divides by the
 * frame size, so X becomes a 0..1 fraction and Y is measured upward from the frame bottom.
 * GetScreenCoords reverses the same formulas. The class is marked obsolete.
 */
using System;
using System.Windows;
using Gardalor.Util;

namespace Gardalor.Analysis
{
    [Obsolete("Do not use!Use PerspectiveSettings from Macroscopsdk.")]
    [Serializable]
    [GardalorSerializable]
    public class PerspectiveInitialiseSettings : BasePerspectiveInitialiseSettings
    {
        /// <summary>
        /// Пустой конструктор
        /// </summary>
        public PerspectiveInitialiseSettings() { }

        /// <summary>
        /// Конструктор
        /// </summary>        
        public PerspectiveInitialiseSettings(Size frameSize,
            Point screenStartPoint1, double screenH1, Point screenStartPoint2, double screenH2)
            : base(frameSize, screenStartPoint1, screenH1, screenStartPoint2, screenH2)
        {
        }


        /// <summary>
        /// Установка настроек
        /// </summary>        
        public override void SetSettings(Size frameSize, Point screenStartPoint1, double screenH1, Point screenStartPoint2, double screenH2)
        {
            double height = frameSize.Height;
            double width = frameSize.Width;

            double screenPoint1Y = screenStartPoint1.Y;
            double screenPoint1X = screenStartPoint1.X;

            double screenPoint2Y = screenStartPoint2.Y;
            double screenPoint2X = screenStartPoint2.X;

            // Область размещения экрана ограничена (область построения карты)
            CheckAndMoveToAlloweddRegionIfNeeded(ref screenPoint1X, 0, width);
            CheckAndMoveToAlloweddRegionIfNeeded(ref screenPoint2X, 0, width);

            // Y is capped at the frame height minus the mark's height so the whole mark fits; if
            // the mark is taller than the frame, that cap is negative and the point ends up
            // negative, because the upper bound is applied last.
            CheckAndMoveToAlloweddRegionIfNeeded(ref screenPoint1Y, 0, height - screenH1);
            CheckAndMoveToAlloweddRegionIfNeeded(ref screenPoint2Y, 0, height - screenH2);

            X1 = screenPoint1X / width;
            X2 = screenPoint2X / width;
            // Y is flipped to a bottom-up fraction for the mark's lower edge: with height 480,
            // screen Y 100 and screen height 140, Y1 = 1 - 240/480 = 0.5.
            Y1 = 1.0 - (screenPoint1Y + screenH1) / height;
            Y2 = 1.0 - (screenPoint2Y + screenH2) / height;
            H1 = screenH1 / height;
            H2 = screenH2 / height;
        }

        /// <summary>
        /// Clamps val into [minVal, maxVal]; the maximum is checked second, so it wins when maxVal
        /// is below minVal.
        /// </summary>
        private static void CheckAndMoveToAlloweddRegionIfNeeded(ref double val, double minVal, double maxVal)
        {
            if (val < minVal)
                val = minVal;

            if (val > maxVal)
                val = maxVal;
        }

        public void GetScreenCoords(Size frameSize,
            out Point screenStartPoint1, out double screenH1, out Point screenStartPoint2, out double screenH2)
        {
            double height = frameSize.Height;
            double width = frameSize.Width;

            // The point's screen top is height * (1 - Y - H); with the numbers above, 480 * (1 -
            // 0.5 - 140/480) gives back 100.
            screenStartPoint1 = new Point(width * X1, height * (1.0 - Y1 - H1));
            screenStartPoint2 = new Point(width * X2, height * (1.0 - Y2 - H2));

            screenH1 = height * H1;
            screenH2 = height * H2;
        }
    }
}
