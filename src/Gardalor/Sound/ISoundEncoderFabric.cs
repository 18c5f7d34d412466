/*
 * Factory contract that creates a sound encoder for a given output sound codec.
 */
using Gardalor.IpDevices.OutputSoundCodecs;

namespace Gardalor.Sound
{
    public interface ISoundEncoderFabric
    {
        SoundEncoder CreateFrom(OutputSoundCodec codec);
    }
}
