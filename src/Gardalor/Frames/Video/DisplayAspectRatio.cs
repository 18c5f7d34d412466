namespace Gardalor.Frames.Video
{
    /// <summary>
    /// A picture's width to height ratio, as two whole numbers (16:9 is 16 and 9).
    /// </summary>
    public struct DisplayAspectRatio
    {
        public DisplayAspectRatio(int ratioNumerator, int rationDenomerator)
        {
            RatioNumerator = ratioNumerator;
            RationDenomerator = rationDenomerator;
        }

        public int RatioNumerator { get; private set; }

        public int RationDenomerator { get; private set; }
    }
}
