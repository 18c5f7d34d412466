using Gardalor;
using Gardalor.RealTimeFrameProviding;
using System;

        public interface IFrameSoundProvider : IDisposable {
            IReferencedBytes GetSoundFragment(FrameRef soundFrameRef);

            IReferencedBytes ConvertSoundFragment(FrameRef soundFrameRef, FrameEncodingFormats soundFormat);

            IAudioStream AdjustTempo(IAudioStream stream, double tempo);
        }
