/*
 * Adapts a VideoAnalyst to the queued analysis base. Frame decoding support, pixel format and
 * minimum frame interval come from the analyst, and each frame is handed to its Process method.
 */
using System;
using Gardalor;
using Gardalor.Analysis;

internal class VideoAnalystAdapter : QueuedAnalysisBase
{
    private readonly VideoAnalyst _analyst;

    public VideoAnalystAdapter(VideoAnalyst analyst)
        : base(analyst.SupportsPartlyDecodedFrames, analyst.PixelFormat)
    {
        _analyst = analyst;
    }

    protected override TimeSpan MinFrameInterval
    {
        get { return _analyst.MinTimeBetweenFrames; }
    }

    protected override void ProcessFrame(ImageData image, MotionMap motionMap,
                                              BackgroundImage backgroundImage)
    {
        _analyst.Process(image, motionMap, backgroundImage);
    }
}
