/// <summary>
/// Frame reference that can be cloned, compared with a frame display and transformed by a pipeline.
/// </summary>
public interface IFrameReference : System.IDisposable, Gardalor.IReferencedData, IVideoFrame, IEncodedFrame
{
	bool IsReferenced { get; }
	IFrameReference Clone();
	bool Equals(IFrameDisplay other);
	IFrameReference Transform(IFrameTransformerPipeline pipeline);
}
