/*
 * Runs one main video analyst on each frame the base class dispatches, then passes the main
 * analyst's result to every dependent analyst in parallel. The main analyst also sets the base
 * class's frame pacing, pixel format, and whether full color frames are unpacked.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Analysis;

using System;

internal class AnalystPipeline : FrameProcessorBase
{
    private readonly BaseVideoAnalyst _analyst;
    private readonly IReadOnlyList<DependentVideoAnalyst> _dependentAnalystsList;

    public AnalystPipeline(BaseVideoAnalyst analyst, IReadOnlyList<DependentVideoAnalyst> dependentAnalystsList, int requestedFrameQueueLength)
        : base(requestedFrameQueueLength, needFullColorFrame: !analyst.SupportsPartlyDecodedFrames, requestedPixelFormat: analyst.PixelFormat)
    {
        _analyst = analyst;
        _dependentAnalystsList = dependentAnalystsList;
    }

    protected override TimeSpan MinFrameInterval
    {
        get { return _analyst.MinTimeBetweenFrames; }
    }

    protected override void ProcessFrame(ImageData image, MotionMap motionMap, BackgroundImage backgroundImage)
    {
        var processResult = _analyst.Process(image, motionMap);
        // Dependents start only after the main Process returns, because they take its result.
        // Parallel.ForEach blocks until every dependent finishes, so the frame counts as processed
        // only then.
        Parallel.ForEach(_dependentAnalystsList, x => x.Process(image, motionMap, processResult));
    }
}
