/*
 * Holds archive thinning settings as two serializable layers, each with a nullable on/off flag, a
 * day range and a required frame rate. ArchiveThinningSettings owns one
 * ArchiveThinningLayerSettings per layer and seeds each of them itself. Every field carries
 * OptionalField, so serialized data without a given field can still be loaded.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.Config
{
    [Serializable]
    [GardalorSerializable]
    public class ArchiveThinningLayerSettings
    {
        [OptionalField]
        private bool? _layerEnabled;
        [OptionalField]
        private double _minDeepnessInDays;
        [OptionalField]
        private double _maxDeepnessInDays;
        [OptionalField]
        private double _requiredFps;

        /// <summary>
        /// Nullable, so a layer can be left unset as well as switched on or off; the defaults below
        /// pass false.
        /// </summary>
        public bool? LayerEnabled
        {
            get { return _layerEnabled; }
            set { _layerEnabled = value; }
        }

        public double MinDeepnessInDays
        {
            get { return _minDeepnessInDays; }
            set { _minDeepnessInDays = value; }
        }

        public double MaxDeepnessInDays
        {
            get { return _maxDeepnessInDays; }
            set { _maxDeepnessInDays = value; }
        }

        public double RequiredFps
        {
            get { return _requiredFps; }
            set { _requiredFps = value; }
        }

        /// <summary>
        /// Max depth comes before min depth in the parameter list, so the defaults (365, 0) mean a
        /// max of 365 days and a min of 0. Neither this constructor nor the setters check that min
        /// is at most max or that the frame rate is positive.
        /// </summary>
        public ArchiveThinningLayerSettings(bool? layerEnabled, double maxDeepnessInDays, double minDeepnessInDays, double requiredFps)
        {
            _layerEnabled = layerEnabled;
            _maxDeepnessInDays = maxDeepnessInDays;
            _minDeepnessInDays = minDeepnessInDays;
            _requiredFps = requiredFps;
        }
    }

    [Serializable]
    [GardalorSerializable]
    public class ArchiveThinningSettings
    {
        /// <summary>
        /// These public constants seed the frame rates of the two layer fields below: 5.0 for layer
        /// 1 and 0.1 for layer 2.
        /// </summary>
        public const double RequiredFpsOnLayer1DefaultValue = 5.0;
        public const double RequiredFpsOnLayer2DefaultValue = 0.1;

        /// <summary>
        /// Both layers start disabled with the same 0 to 365 day range and differ only in their
        /// required frame rate.
        /// </summary>
        [OptionalField]
        private ArchiveThinningLayerSettings _layer1 = new ArchiveThinningLayerSettings(false, 365, 0, RequiredFpsOnLayer1DefaultValue);
        [OptionalField]
        private ArchiveThinningLayerSettings _layer2 = new ArchiveThinningLayerSettings(false, 365, 0, RequiredFpsOnLayer2DefaultValue);

        public ArchiveThinningLayerSettings Layer1
        {
            get { return _layer1; }
            set { _layer1 = value; }
        }

        public ArchiveThinningLayerSettings Layer2
        {
            get { return _layer2; }
            set { _layer2 = value; }
        }
    }
}
