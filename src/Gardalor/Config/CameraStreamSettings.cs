using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Config
{
    /// <summary>
    /// The settings of one stream of a camera (SecChannel.StreamsSettings, by stream type): its
    /// parameters, its rotation, whether it is on, and what it is used for.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class CameraStreamSettings
    {
        private SubStreamParameters _parameters;
        private RotationModes _rotationMode;
        private bool _isEnabled;
        private List<CameraStreamRole> _streamRoles = new List<CameraStreamRole>();

        public SubStreamParameters Parameters
        {
            get { return _parameters; }
            set { _parameters = value; }
        }

        public RotationModes RotationMode
        {
            get { return _rotationMode; }
            set { _rotationMode = value; }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }

        public List<CameraStreamRole> StreamRoles
        {
            get { return _streamRoles; }
            set { _streamRoles = value; }
        }
    }
}
