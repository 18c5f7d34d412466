/*
 * Defines the camera marker placed on a plan and the four-corner field-of-view shape attached to
 * it. A camera always gets a field of view: either the caller's or a default box built just to the
 * right of the marker from its position and width. The same default is rebuilt after deserializing
 * data that lacks one. Cloning a camera also clones its field of view, so the copy does not share
 * it.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.Config
{
    [Serializable]
    [GardalorSerializable]
    public class CameraFieldOfView
    {
        [OptionalField] private bool _isVisible;

        public System.Windows.Point TopLeftPoint { get; set; }

        public System.Windows.Point TopRightPoint { get; set; }

        public System.Windows.Point BottomRightPoint { get; set; }

        public System.Windows.Point BottomLeftPoint { get; set; }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { _isVisible = value; }
        }

        public CameraFieldOfView()
        {
        }

        /// <summary>
        /// Places a 50 by 30 box touching the camera's right edge: for a camera at (10, 5) with
        /// width 40, x is 50 and the box spans 50 to 100 across and 5 to 35 down. The far corners
        /// are computed before x and y are clamped at 0, so clamping moves only the near edges.
        /// </summary>
        public CameraFieldOfView(PlansCamera camera)
        {
            var width = camera.width;
            var abscissa = camera.abscissa;
            var ordinata = camera.ordinata;

            var x = abscissa + width;
            var y = ordinata;

            var x2 = x + 50;
            var y2 = y + 30;

            if (x < 0)
                x = 0;
            if (y < 0)
                y = 0;

            TopLeftPoint = new System.Windows.Point((int) x, y);
            TopRightPoint = new System.Windows.Point((int) x2, y);
            BottomRightPoint = new System.Windows.Point((int) x2, y2);
            BottomLeftPoint = new System.Windows.Point((int) x, y2);
        }

        public CameraFieldOfView Clone()
        {
            return new CameraFieldOfView()
            {
                TopLeftPoint = TopLeftPoint,
                TopRightPoint = TopRightPoint,
                BottomLeftPoint = BottomLeftPoint,
                BottomRightPoint = BottomRightPoint,
                IsVisible = IsVisible
            };
        }
    }

    [Serializable]
    [GardalorSerializable]
    public class PlansCamera : PlansElement, ICloneable
    {
        public Guid plan;
        public Guid channel_id;

        [OptionalField]
        private CameraFieldOfView _cameraFieldOfView;

        public CameraFieldOfView CameraFieldOfView
        {
            get { return _cameraFieldOfView; }
        }

        public PlansCamera(double x, double y, int ident, Guid planId, Guid channelId,
            CameraFieldOfView cameraFov = null)
        {
            abscissa = (int) x;
            ordinata = (int) y;
            width = 40;
            height = 20;
            angle = 0;
            plan = planId;
            id = ident;
            // The field of view is built after position and width are set because its default
            // corners read them.
            channel_id = channelId;
            
            if (cameraFov == null)
                _cameraFieldOfView = new CameraFieldOfView(this);
            else _cameraFieldOfView = cameraFov;
        }

        public object Clone()
        {
            // The constructor resets width and height to 40 and 20 and angle to 0, so the
            // initializer restores the source's values afterwards.
            return new PlansCamera(abscissa, ordinata, id, plan, channel_id, _cameraFieldOfView.Clone())
            {
                angle = angle,
                width = width,
                height = height
            };
        }

        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            // Runs after fields are restored, so the default shape uses the deserialized position
            // and width.
            if (_cameraFieldOfView == null)
            {
                _cameraFieldOfView = new CameraFieldOfView(this);
            }
        }
    }
}
