/// <summary>
/// Maps one ChannelEntry to another.
/// </summary>
public interface IValueMapper
{
    ChannelEntry MapValue(ChannelEntry entry);
}
