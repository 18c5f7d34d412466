/// <summary>
/// Service giving state info either for a frames provider locator or for the current moment.
/// </summary>
public interface IStateProvider : Gardalor.IService {
    IStateInfo GetStateFor(IRawFramesProviderLocator locator);
    IStateInfo GetCurrentState();
}
