namespace Gardalor.IpDevices.PTZ
{
    /// <summary>
    /// The later PTZ functions: positions in degrees and the picture modes.
    /// </summary>
    public interface IPtzControllerV32 : IPtzController
    {
        PtzPosition GetAbsolutePosition();

        void SetAbsolutePosition(int panInDegrees, int tiltInDegrees, int zoomFactor);

        void SetRelativeCamerasPosition(int panInDegrees, int tiltInDegrees, int zoomFactor);

        void TurnOnBlackAndWhiteMode();

        void TurnOffBlackAndWhiteMode();

        void TurnOnBackLightMode();

        void TurnOffBackLightMode();
    }
}
