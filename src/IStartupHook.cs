public interface IStartupHook : Gardalor.IService {
    void RunStartup();
}
