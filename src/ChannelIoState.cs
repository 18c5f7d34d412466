using System;
using Gardalor.Gis;

/// <summary>
/// State of one input or output of a channel; a channel carries many, told apart by number and type.
/// </summary>
public sealed class ChannelIoState
{
    private readonly Guid _channelId;

    public ChannelIoState(Guid channelId)
    {
        _channelId = channelId;
    }

    public Guid ChannelId => _channelId;

    public int IoNumber { get; set; }

    public IoType IoType { get; set; }
}
