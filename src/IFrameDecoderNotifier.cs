using Gardalor.DecodingSystem;
using System;

        public interface IFrameDecoderNotifier : IDisposable {

            event Action<DecodedFrameStatus, IFrameMetadata> FrameDecoded;
        }
