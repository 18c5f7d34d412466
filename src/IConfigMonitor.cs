/*
 * Disposable config monitor with a running check, a key lookup returning a string, and change
 * notification.
 */
using Gardalor;

public interface IConfigMonitor : System.IDisposable
{
    bool IsRunning();

    string LookupValue(string key);

    void NotifyConfigChanged(Gardalor.Config.CommonConfig commonConfig);
}
