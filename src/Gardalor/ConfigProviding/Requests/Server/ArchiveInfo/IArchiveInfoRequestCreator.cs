/*
 * Builds a GetArchiveInfoRequest; the single method takes no input.
 */
namespace Gardalor.ConfigProviding.Requests.Server.ArchiveInfo
{
    public interface IArchiveInfoRequestCreator
    {
        GetArchiveInfoRequest CreateRequest();
    }
}
