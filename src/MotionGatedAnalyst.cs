/*
 * Runs each throttled frame through one base analyst and passes that analyst's result to every
 * dependent analyst in parallel. When motion-only mode is set, frames without detected motion are
 * skipped. The frame-rate counter is started on entry and ended in a finally block, so skipped and
 * failing frames still close their timing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Analysis;

internal class MotionGatedAnalyst : QueuedAnalysisBase
{
    protected override TimeSpan MinFrameInterval => _baseAnalyst.MinTimeBetweenFrames;

    protected override void ProcessFrame(ImageData image, MotionMap motion, BackgroundImage background)
    {
        try
        {
            _fpsCounter.StartFrame();
            // A null motion map counts as no motion, so the frame is dropped before the base
            // analyst runs.
            if (this._motionOnly && (motion == null || !motion.MotionExists))
                return;
            var baseData = this._baseAnalyst.Process(image, motion, _fpsCounter.Fps);
            // Every dependent analyst gets the same image, motion map and base result, and ForEach
            // returns only after all of them finish.
            Parallel.ForEach(this._dependentAnalysts, delegate (DependentVideoAnalyst analyst)
            {
                analyst.Process(image, motion, baseData);
            });
        }
        finally
        {
            _fpsCounter.EndFrame(image.Timestamp);
        }
    }

    private static string GetAnalystName(IVideoAnalyst analyst)
    {
        // The plain name attribute is checked first, and a null name on it gives
        // "unknown_analyst". The localized key is used only when the plain attribute is absent.
        if (Attribute.GetCustomAttribute(analyst.GetType(), typeof(PluginGUINameAttribute)) is PluginGUINameAttribute)
            return ((PluginGUINameAttribute)Attribute.GetCustomAttribute(analyst.GetType(), typeof(PluginGUINameAttribute))).GUIName ?? "unknown_analyst";
        else if (!(Attribute.GetCustomAttribute(analyst.GetType(), typeof(PluginGUILocalizedNameAttribute)) is PluginGUILocalizedNameAttribute))
            return "unknown_analyst";
        else
            return Localization.LocalizationManager.Instance.Translate(((PluginGUILocalizedNameAttribute)Attribute.GetCustomAttribute(analyst.GetType(), typeof(PluginGUILocalizedNameAttribute))).GUINameKey);
    }

    private readonly BaseVideoAnalyst _baseAnalyst;
    private readonly IReadOnlyList<DependentVideoAnalyst> _dependentAnalysts;
    private readonly bool _motionOnly;
    private readonly FpsCounter _fpsCounter;
}
