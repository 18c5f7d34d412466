namespace Gardalor.Analysis
{
    /// <summary>
    /// The background the motion detector has learnt: a 24-bit image and, per pixel, whether the
    /// pixel is background.
    /// </summary>
    public class BackgroundImage
    {
        public ImageData Background;

        public bool[] IsBackground;
    }
}
