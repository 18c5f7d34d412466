/*
 * Service that queries the archive over interval collections and returns access rights by name.
 */
using Gardalor;

public interface IArchiveAccessService : IService
{
    IFramesReceiverFactory QueryArchive(IItemCollection items, IFramesReceiverFactory receiverFactory);

    IVideowallConfigSource GetAccessRights(AuthInfo authInfo, string name);
}
