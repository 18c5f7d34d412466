/*
 * Turns a stream of observed frames into a repeat count: it counts the frames that arrive between
 * complete pictures, and when a complete picture closes a run of at least one such frame,
 * RepeatCount becomes that run length plus one.
 */
using Gardalor.RealTimeFrameProviding;

internal class FrameRepeatCounter
{
    private int framesSinceComplete;
    private int repeatCount;

    public FrameRepeatCounter()
    {
        framesSinceComplete = 0;
        // Starts at 1 and keeps its last value until a complete picture arrives after at least one
        // other frame.
        RepeatCount = 1;
    }

    public int RepeatCount
    {
        get { return repeatCount; }
        private set { repeatCount = value; }
    }

    public void Observe(FrameRequestDataWithLink frame)
    {
        using (var commonFrame = frame.CreateTypedCopy())
        {
            // Frames without a payload are skipped and do not count toward the run.
            if (commonFrame?.frame == null)
                return;

            if (IsCompletePicture(commonFrame))
            {
                // Example: a complete picture, then three sound or partial frames (counter 3),
                // then a complete picture gives RepeatCount 4; two complete pictures in a row
                // leave it unchanged.
                if (framesSinceComplete > 0)
                    RepeatCount = ++framesSinceComplete;

                framesSinceComplete = 0;
                return;
            }

            framesSinceComplete++;
        }
    }

    private static bool IsCompletePicture(FrameRequestDataWithLink frame)
    {
        if (frame.FrameType == Gardalor.FrameTypes.Sound)
            return false;

        return frame.FrameType == Gardalor.FrameTypes.Picture && frame.frame.IsCompleteFrameRef();
    }
}
