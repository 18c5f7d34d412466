using System;
using System.Collections.Generic;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Analysis
{
    /// <summary>
    /// Base class of a video analyst plugin. The channel creates the plugin's subclass, sets
    /// GenerateEvent (and ReplaceMotionDetector), calls Initialize, then hands it frames at the rate
    /// and in the form the analyst asks for; the analyst raises its events through GenerateEvent.
    /// </summary>
    public abstract class VideoAnalyst : IDisposable, IVideoAnalyst
    {
        /// <summary>
        /// Raises an analyst event on the channel; the flag marks it as an alarm.
        /// </summary>
        public Action<RawEvent, bool> GenerateEvent { get; set; }

        /// <summary>
        /// Lets the analyst put its own motion detector in place of the channel's.
        /// </summary>
        public Action<MotionDetector> ReplaceMotionDetector { get; set; }

        public abstract void Initialize(Guid channelId, IPluginAnalystToolSet toolSet, PluginEnvironment environment);

        /// <summary>
        /// False when the analyst needs fully decoded frames.
        /// </summary>
        public abstract bool SupportsPartlyDecodedFrames { get; }

        /// <summary>
        /// Frames closer together than this are not handed to the analyst.
        /// </summary>
        public abstract TimeSpan MinTimeBetweenFrames { get; }

        /// <summary>
        /// The longest gap between frames the analyst accepts; the channel analyses at least this
        /// often.
        /// </summary>
        public abstract TimeSpan MaxTimeBetweenFrames { get; }

        public abstract VAPixelFormat PixelFormat { get; }

        public abstract void Process(ImageData image, MotionMap motionMap, BackgroundImage backgroundImage);

        public abstract object ProcessCommand(object command);

        /// <summary>
        /// The zones the analyst's deserialized settings describe.
        /// </summary>
        public abstract List<VideoAnalystZone> GetZones(object settings);

        public abstract void Dispose();
    }
}
