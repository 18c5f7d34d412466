/*
 * Disposable frame contract with a key-frame flag, duplication, a sink compatibility check and
 * merging through a frame transformer.
 */
using System;
using Gardalor;

public interface IReferencedFrame : IDisposable, IReferencedData, IFrameDimensions, IDecodedFrame
{
	bool IsKeyFrame { get; }
	IReferencedFrame Duplicate();
	bool IsCompatibleWith(IVideoFrameSink sink);
	IReferencedFrame MergeWith(IFrameTransformer transformer);
}
