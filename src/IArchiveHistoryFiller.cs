/*
 * Service that fills the archive history of channels from a whole common configuration.
 */
using Gardalor;
using Gardalor.Config;

public interface IArchiveHistoryFiller : IService
{
    void FillChhanelsArchiveHistory(CommonConfig config);
}
