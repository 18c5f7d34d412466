using System;

public interface ISessionLifecycle : IDisposable
{
    void Start();
    void Resume();
}
