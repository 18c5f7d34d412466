/*
 * Declares creation of decoded video distributors over a raw frames provider, in shared-memory and
 * GPU forms that take the same decoding arguments. It also gives access to a per-channel stream
 * session and to the distributors as an event source.
 */
using System;
using Gardalor;
using Gardalor.DecodingProviding;
using Gardalor.RealTimeFrameProviding;

// ReSharper disable once CheckNamespace
public interface IVideoDistributorFactory
{
	IDecodedVideoDistributor<ISharedMemoryFrame> CreateSharedMemoryVideoDistributor(IRawFramesProvider rawFramesProvider,
		Int32Size renderSize, StreamTypes requestStreamType, Gardalor.Config.RotationModes rotationMode,
		AdditionalDecodingInfo additionalDecodingInfo, IppScaleQuality scaleQuality);

	IDecodedVideoDistributor<IDirectViewProvider> CreateGpuVideoDistributor(IRawFramesProvider rawFramesProvider,
		Int32Size renderSize, StreamTypes requestStreamType, Gardalor.Config.RotationModes rotationMode,
		AdditionalDecodingInfo additionalDecodingInfo, IppScaleQuality scaleQuality);

	IChannelSubscription GetVideoStreamSession(Guid channelId, bool createIfNotExists);

	IChannelEventSource Distributors { get; }
}
