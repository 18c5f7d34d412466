using System;

namespace Gardalor.IpDevices.PTZ
{
    /// <summary>
    /// What a camera's PTZ can do, as its driver reports it; a new instance supports nothing.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class PtzCapabilities
    {
        public PanTiltDirection SupportedStepMoveDirections { get; set; }

        public PanTiltDirection SupportedContiniousMoveDirections { get; set; }

        public bool ZoomSupports { get; set; }

        public bool MoveToSupports { get; set; }

        public bool AreaZoomSupports { get; set; }

        public bool AutoFocusSupports { get; set; }

        public bool ManualFocusSupports { get; set; }

        public bool AutoIrisSupports { get; set; }

        public bool ManualIrisSupports { get; set; }

        public bool InfraredLightSupports { get; set; }

        public bool WipersControlSupports { get; set; }

        public bool WasherControlSupports { get; set; }

        public bool BlackWhiteModeSupports { get; set; }

        public bool NightModeSupports { get; set; }

        public bool GetAbsolutePositionSupports { get; set; }

        public bool SetAbsolutePositionSupports { get; set; }

        public bool SetRelativePositionSupports { get; set; }
    }
}
