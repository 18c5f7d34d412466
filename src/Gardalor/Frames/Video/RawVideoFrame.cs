namespace Gardalor.Frames.Video
{
    /// <summary>
    /// An undecoded picture.
    /// </summary>
    public abstract class RawVideoFrame : RawFrame
    {
        public override FrameTypes FrameType
        {
            get { return FrameTypes.Picture; }
        }
    }
}
