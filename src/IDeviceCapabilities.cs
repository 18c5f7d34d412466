using Gardalor;

        public interface IDeviceCapabilities : IService {
            bool SupportsVideo { get; }

            bool SupportsPlayback { get; }

            bool SupportsAudio { get; }

            bool SupportsPtz { get; }

            bool SupportsEvents { get; }
        }
