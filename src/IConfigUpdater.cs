/*
 * Pairs a check on a CommonConfig with an update applied to a CommonConfig.
 */
using Gardalor.Config;

public interface IConfigUpdater
{
    bool NeedToUpdate(CommonConfig config);
    void Update(CommonConfig config);
}
