/// <summary>
/// Answers per-user read and write permission for a channel given by index, not by id.
/// </summary>
public interface IAccessChecker
{
    bool CanReadChannel(int channelIndex, string userName);
    bool CanWriteChannel(int channelIndex, string userName);
}
