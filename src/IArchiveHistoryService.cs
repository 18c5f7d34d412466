using Gardalor;
using Gardalor.Config;

public interface IArchiveHistoryService : IService
{
    /// <summary>
    /// Member name is spelled as it stands here; renaming it breaks every implementer.
    /// </summary>
    void FillChhanelsArchiveHistory(CommonConfig config);
}
