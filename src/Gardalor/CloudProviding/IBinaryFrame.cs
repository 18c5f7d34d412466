namespace Gardalor.CloudProviding
{
    /// <summary>
    /// A frame handed in from outside, with the header that names its channel.
    /// </summary>
    public interface IBinaryFrame
    {
        BinaryFrameHeader BinaryFrameHeader { get; }
    }
}
