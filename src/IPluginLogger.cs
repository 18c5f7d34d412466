public interface IPluginLogger {
    System.String Name { get; }
    void LogInfo(System.Object data);
}
