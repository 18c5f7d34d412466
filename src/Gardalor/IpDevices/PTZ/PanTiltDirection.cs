using System;

namespace Gardalor.IpDevices.PTZ
{
    /// <summary>
    /// The directions a camera can turn in; the diagonal flags mark a diagonal done in one move.
    /// </summary>
    [Flags]
    [Serializable]
    public enum PanTiltDirection
    {
        None = 0,
        PanLeft = 1,
        PanRight = 2,
        TiltUp = 4,
        TiltDown = 8,
        PanLeftTiltUpSupport = 16,
        PanLeftTiltDownSupport = 32,
        PanRightTiltUpSupport = 64,
        PanRightTiltDownSupport = 128,
        All = PanLeft | PanRight | TiltUp | TiltDown | PanLeftTiltUpSupport | PanLeftTiltDownSupport
            | PanRightTiltUpSupport | PanRightTiltDownSupport
    }
}
