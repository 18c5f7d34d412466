using Gardalor.Analysis;

/// <summary>
/// Детектор движения, строящий карту движения по закодированным кадрам
/// </summary>
public abstract class AnalysedMotionDetector : MotionDetector
{
    /// <summary>
    /// Set on every frame before GetMotionMap by CameraFrameProcessor.
    /// </summary>
    public bool MotionEnabled;

    protected AnalysedMotionDetector()
    {
        isMcMotionDetector = true;
    }

    public abstract MotionMap GetMotionMap(IEncodedFrame frame);

    public abstract void UpdateBackground(byte[] data, int[] values);

    public abstract BackgroundImage GetBackgroundImage();
}
