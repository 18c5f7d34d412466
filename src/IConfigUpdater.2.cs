/*
 * NeedToUpdate decides whether a CommonConfig needs updating, and Update applies the update.
 */
using Gardalor.Config;

public interface IConfigUpdater
{
    void Update(CommonConfig config);
    bool NeedToUpdate(CommonConfig config);
}
