/// <summary>
/// Disposable consumer told of common config changes, which reports enabled state and resolves a
/// per-language value.
/// </summary>
public interface IConfigConsumer : System.IDisposable {
    bool IsEnabled();

    string ResolveValue(string lang);

    void NotifyConfigChanged(Gardalor.Config.CommonConfig commonConfig);
}
