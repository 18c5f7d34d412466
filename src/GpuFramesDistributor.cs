/*
 * Declares how video distributors are obtained. A service hands out a factory, and the factory
 * builds decoded-video distributors from a raw frame provider, with shared-memory or GPU output.
 * It also hands out per-channel handles and exposes a channel event source.
 */
using System;
using System.Windows;
using Gardalor;
using Config = Gardalor.Config;
using DecodingProviding = Gardalor.DecodingProviding;
using DirectView = Gardalor.DirectView;
using RealTimeFrameProviding = Gardalor.RealTimeFrameProviding;


public interface IVideoDistributorService : IService, IDisposable
{
    IVideoDistributorFactory GetDistributorFactory();
}

public interface IVideoDistributorFactory
{
    /// <param name="renderSize">Размер, до которого нужно декодировать кадры.</param>
    /// <param name="requestStreamType">Какой поток запрашивается, основной или субпоток.</param>
    DecodingProviding.IDecodedVideoDistributor<IReferencedFrame> CreateSharedMemoryVideoDistributor(RealTimeFrameProviding.IRawFramesProvider rawFramesProvider, Int32Size renderSize, StreamTypes requestStreamType, Config.RotationModes rotationMode, DecodingProviding.AdditionalDecodingInfo additionalDecodingInfo, IppScaleQuality scaleQuality);

    /// <summary>
    /// Takes the same arguments as the shared-memory variant and differs only in the item type,
    /// IGpuVideoDistributor instead of IReferencedFrame. The render size and stream type notes
    /// above apply here too.
    /// </summary>
    DecodingProviding.IDecodedVideoDistributor<IGpuVideoDistributor> CreateGpuVideoDistributor(RealTimeFrameProviding.IRawFramesProvider rawFramesProvider, Int32Size renderSize, StreamTypes requestStreamType, Config.RotationModes rotationMode, DecodingProviding.AdditionalDecodingInfo additionalDecodingInfo, IppScaleQuality scaleQuality);

    /// <summary>
    /// Selects the stream with a bool, unlike the creators above, which take a StreamTypes value.
    /// </summary>
    IChannelSession GetChannelHandle(Guid channelId, bool useSubStream);

    IGuidEventSource ChannelEvents { get; }
}
