using System;

namespace Gardalor.IpDevices.OutputSoundCodecs
{
    /// <summary>
    /// The sound format a device takes for the sound sent to it (talk-back); its driver names it
    /// and clients ask for it (GetOutputSoundCodecRequest).
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class OutputSoundCodec
    {
    }
}
