/*
 * Settable holder carrying a channel Guid, event type and channel state, usable wherever an
 * IChannelStateHolder is expected.
 */
using System;
using Gardalor.RealTimeFrameProviding;

internal sealed class SelfDiagnosticsWatchDogRealtimeEvent : IChannelStateHolder
{
	private Guid _guid;

	private System.Type _type;

	public Gardalor.RealTimeFrameProviding.ChannelState ChannelState { get; set; }

	public System.Guid Guid { get => _guid; set => _guid = value; }
	public System.Type EventType { get => _type; set => _type = value; }
}
