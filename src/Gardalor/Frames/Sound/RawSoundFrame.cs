namespace Gardalor.Frames.Sound
{
    /// <summary>
    /// An undecoded piece of sound with the parameters of its stream; two frames with the same
    /// parameters can be played one after the other.
    /// </summary>
    public abstract class RawSoundFrame : RawFrame
    {
        public int Bitrate { get; set; }

        public int Channels { get; set; }

        public int BitsPerSample { get; set; }

        public int SamplesPerSecond { get; set; }

        public override FrameTypes FrameType
        {
            get { return FrameTypes.Sound; }
        }
    }
}
