/*
 * Abstract motion-detector base; MotionAnalysisChannel sets its public MotionDetectionEnabled flag
 * before each DetectMotion call.
 */
using Gardalor.Analysis;

public abstract class MotionDetectorAdapter : MotionDetector
{
    public bool MotionDetectionEnabled;

    public abstract MotionMap DetectMotion(IFrameData frame);

    public abstract void SetBackground(byte[] data, int[] mask);

    public abstract BackgroundImage GetBackground();

    protected MotionDetectorAdapter()
    {
        isMcMotionDetector = true;
    }
}
