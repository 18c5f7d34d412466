public interface IConfigNotifier : System.IDisposable {
    System.Boolean IsReady();
    System.String ResolveValue(System.String key);
    void NotifyConfigChanged(Gardalor.Config.CommonConfig commonConfig);
}
