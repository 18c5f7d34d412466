/// <summary>
/// Pairs a media packet with a tick value; both public fields start null.
/// </summary>
public class MediaChunk
{
    public MediaPacket Packet;
    public TickValue Ticks;
}
