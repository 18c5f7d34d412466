/*
 * Disposable source of FrameDecoded events, each carrying a DecodedFrameStatus and the frame's
 * IFrameMetadata.
 */
using System;

public interface IDecodedFrameNotifier: IDisposable
{
    event Action<Gardalor.DecodingSystem.DecodedFrameStatus, IFrameMetadata> FrameDecoded;
}
