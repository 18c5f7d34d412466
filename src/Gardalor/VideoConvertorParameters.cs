using System;

namespace Gardalor
{
    /// <summary>
    /// Parameters of the convertors (interpolation, crop) run on decoded frames inside the decoder pipe;
    /// DecodingSubscriberParams carries them as PostDecodingParameters.
    /// </summary>
    [Serializable, GardalorSerializable]
    public class VideoConvertorParameters
    {
    }
}
