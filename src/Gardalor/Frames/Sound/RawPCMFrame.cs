namespace Gardalor.Frames.Sound
{
    /// <summary>
    /// Uncompressed samples, channels interleaved.
    /// </summary>
    public class RawPCMFrame : RawSoundFrame
    {
        public override FrameEncodingFormats EncodingFormat
        {
            get { return FrameEncodingFormats.PCM; }
        }
    }
}
