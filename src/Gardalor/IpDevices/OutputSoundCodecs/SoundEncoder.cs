namespace Gardalor.IpDevices.OutputSoundCodecs
{
    /// <summary>
    /// Encodes sound into a device's OutputSoundCodec; ISoundEncoderFabric makes one per codec.
    /// </summary>
    public abstract class SoundEncoder
    {
    }
}
