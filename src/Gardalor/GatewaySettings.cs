/*
 * Holds the gateway's settings: switches for the gateway, proxy and mobile push, the listening
 * port, frame and CPU limits, and three preset stream resolutions. The resolutions start from
 * hard-coded presets in their field initializers. After loading, the OnDeserialized handler
 * recreates any resolution that came back null from the same presets and pins each resolution's
 * Type to its slot. The handler also overwrites some loaded values, so what is read back can
 * differ from what was saved.
 */
using System;
using System.Runtime.Serialization;
using System.Security.AccessControl;
using CommonTools;
using Gardalor;

namespace Gardalor
{
    ///<summary>
    ///Класс для хранения настроек шлюза
    ///</summary>
    [GardalorSerializable]
    [Serializable]
    public class GatewaySettings
    {
        #region Private members

        [OptionalField]
        private bool forbidGateway;

        /// <summary>
        /// A new object listens on 8089 unless Port is set; no range check is applied to values
        /// assigned through Port.
        /// </summary>
        [OptionalField]
        private int port = 8089;

        [OptionalField]
        private bool forbidProxy;
        
        [OptionalField]
        private bool _isMobilePushEnabled;

        /// <summary>
        /// The three presets, from high to low, are 800x480 at up to 15 fps with P-frames, 240x180
        /// at 4 fps, and 120x90 at 4 fps and disabled. The handler below repeats these exact
        /// values, so a change here must be copied there, or new and loaded objects will disagree.
        /// </summary>
        [OptionalField]
        public GatewayResolution HighResolution =
            new GatewayResolution(800, 480)
            {
                Type = ResolutionTypes.High,
                FpsLimit = 15,
                IsEnabled = true,
                UsePFrames = true
            };

        [OptionalField]
        public GatewayResolution MiddleResolution =
            new GatewayResolution(240, 180)
            {
                Type = ResolutionTypes.Middle,
                FpsLimit = 4,
                IsEnabled = true,
                UsePFrames = false
            };

        [OptionalField]
        public GatewayResolution LowResolution =
            new GatewayResolution(120, 90)
            {
                Type = ResolutionTypes.Low,
                FpsLimit = 4,
                IsEnabled = false,
                UsePFrames = false
            };

        [OptionalField]
        private bool usePFrames;

        [OptionalField]
        private int? fpsLimit;

        /// <summary>
        /// A new object starts with a CPU limit of 50; null is a separate value that the handler
        /// leaves untouched.
        /// </summary>
        [OptionalField]
        private int? cpuUsageLimit = 50;
        
        /// <summary>
        /// Null in a new object, but the handler sets it to true when a loaded stream leaves it
        /// null, so null means different things for new and loaded settings.
        /// </summary>
        [OptionalField]
        private bool? _isLoadBalancingDisabled;

        #endregion

        #region Public properties

        public bool ForbidGateway
        {
            get { return forbidGateway; }
            set { forbidGateway = value; }
        }

        public bool ForbidProxy
        {
            get { return forbidProxy; }
            set { forbidProxy = value; }
        }

        public bool IsMobilePushEnabled
        {
            get { return _isMobilePushEnabled; }
            set { _isMobilePushEnabled = value; }
        }

        public int Port
        {
            get { return port; }
            set { port = value; }
        }

        public bool UsePFrames
        {
            get { return usePFrames; }
            set { usePFrames = value; }
        }

        public int? FpsLimit
        {
            get { return fpsLimit; }
            set { fpsLimit = value; }
        }

        public int? CpuUsageLimit
        {
            get { return cpuUsageLimit; }
            set { cpuUsageLimit = value; }
        }
        
        public bool? IsLoadBalancingDisabled
        {
            get { return _isLoadBalancingDisabled; }
            set { _isLoadBalancingDisabled = value; }
        }

        #endregion

        #region Private methods

        // вызывается только при десериализации полей. в случае, если были добавлены новые поля
        [OnDeserialized]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            // Each missing resolution is rebuilt on its own, so a stream holding only
            // HighResolution keeps it and receives fresh Middle and Low presets.
            if (HighResolution == null)
            {
                HighResolution =
                    new GatewayResolution(800, 480)
                    {
                        Type = ResolutionTypes.High,
                        FpsLimit = 15,
                        IsEnabled = true,
                        UsePFrames = true
                    };
            }

            if (MiddleResolution == null)
            {
                MiddleResolution =
                    new GatewayResolution(240, 180)
                    {
                        Type = ResolutionTypes.Middle,
                        FpsLimit = 4,
                        IsEnabled = true,
                        UsePFrames = false
                    };
            }

            if (LowResolution == null)
            {
                LowResolution =
                    new GatewayResolution(120, 90)
                    {
                        Type = ResolutionTypes.Low,
                        FpsLimit = 4,
                        IsEnabled = false,
                        UsePFrames = false
                    };
            }

            // Type is reset even on resolutions that were present in the stream, so a High slot
            // holding a Low-typed resolution comes back typed High. This step relies on the null
            // checks above having run first.
            HighResolution.Type = ResolutionTypes.High;
            MiddleResolution.Type = ResolutionTypes.Middle;
            LowResolution.Type = ResolutionTypes.Low;

            // Only a missing value is filled in; a loaded false or true is kept as stored.
            if (!IsLoadBalancingDisabled.HasValue)
            {
                IsLoadBalancingDisabled = true;
            }
            // ForbidProxy is replaced by the debug parameter on every load, so the saved value
            // never survives a round trip through serialization.
            ForbidProxy = DebugParams.Instance.DebugServerParams.ForbidProxyForMobileClients;
        }

        #endregion
    }
}
