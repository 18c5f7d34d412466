using Gardalor;
using Gardalor.Config;

public interface IConfigUpdatable : IService
{
    bool NeedToUpdate(CommonConfig config);
    void Update(CommonConfig config);
}
