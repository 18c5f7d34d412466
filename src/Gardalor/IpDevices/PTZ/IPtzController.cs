using System.Drawing;

namespace Gardalor.IpDevices.PTZ
{
    /// <summary>
    /// A camera's PTZ as its driver offers it. Steps and speeds are signed: the sign gives the
    /// direction (pan right, tilt up, zoom in, focus far are positive).
    /// </summary>
    public interface IPtzController
    {
        void Reinitialization();

        PtzCapabilities GetCapabilities();

        string[] GetPresetsNames();

        void SetPresetPosition(int presetIndex);

        void MoveToHome();

        void Stop();

        void StepMove(int panStep, int tiltStep);

        void ContiniousMove(int panSpeed, int tiltSpeed);

        void StepZoomIn(int step);

        void StepZoomOut(int step);

        void ContiniousZoomIn(int speed);

        void ContiniousZoomOut(int speed);

        /// <summary>
        /// Turns the camera to a point of a picture of the given size.
        /// </summary>
        void MoveTo(Point point, Size frameSize);

        /// <summary>
        /// Turns and zooms the camera onto a rectangle of a picture of the given size.
        /// </summary>
        void ShowRect(Rectangle rect, Size frameSize);

        void SetAutoFocus();

        void FocusFar(int step);

        void FocusNear(int step);

        void ContiniousFocusFar(int speed);

        void ContiniousFocusNear(int speed);

        void SetAutoIris();

        void IrisOpen(int step);

        void IrisClose(int step);

        void TurnOnInfraredLight();

        void TurnOffInfraredLight();

        void TurnOnWiper();

        void TurnOffWiper();

        void RunWasher();

        void CleanUp();
    }
}
