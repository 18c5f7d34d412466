using System;
using System.Collections.Generic;

namespace Gardalor.Analysis
{
    /// <summary>
    /// Base of a motion detector: the channel's zones and detection settings. A detector of a
    /// plugin overrides Detect (raw pixels) or DetectMotion (an encoded frame); the server's own
    /// detectors set isMcMotionDetector.
    /// </summary>
    public abstract class MotionDetector : IDisposable
    {
        private const float DefaultNoiseLevel = 10;

        protected bool isMcMotionDetector;

        protected List<MDZone> zones = new List<MDZone>();

        public bool IsMcMotionDetector
        {
            get { return isMcMotionDetector; }
        }

        public int FullAnalyzeFPS { get; set; }

        public bool IsShadowDetecting { get; set; }

        public bool IsDisableMoveBorders { get; set; }

        public bool IsDrawMovingRects { get; set; }

        public List<MDZone> Zones
        {
            get { return zones; }
        }

        public int ZonesCount
        {
            get { return zones.Count; }
        }

        public void AddZone(MDZone zone)
        {
            zones.Add(zone);
            OnZonesChanged();
        }

        public void AddFullFrameZone(float minObjWidth, float minObjHeight)
        {
            AddZone(MDZone.CreateFullFrame(DefaultNoiseLevel, minObjWidth, minObjHeight));
        }

        public void ClearZones()
        {
            zones.Clear();
            OnZonesChanged();
        }

        /// <summary>
        /// The motion map of a frame given as raw pixels; a detector that does not take raw
        /// pixels gives null.
        /// </summary>
        public virtual MotionMap Detect(int width, int height, int offset, int depth, byte[] pixelData, DateTime timeStamp)
        {
            return null;
        }

        /// <summary>
        /// The motion map of a frame; a detector that does not take frames gives null.
        /// </summary>
        public virtual MotionMap DetectMotion(IEncodedFrame frame)
        {
            return null;
        }

        protected virtual void OnZonesChanged()
        {
        }

        protected virtual void FreePlatformSpecificResources()
        {
        }

        public void Dispose()
        {
            FreePlatformSpecificResources();
        }
    }
}
