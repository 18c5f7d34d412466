/*
 * Pairs a NeedToUpdate check with Update, and both take a CommonConfig.
 */
using Gardalor;
using Gardalor.Config;

public interface IConfigUpdater : IService {
    bool NeedToUpdate(CommonConfig config);
    void Update(CommonConfig config);
}
