using System;

public interface INotifyingWorker
{
    void Start();
    void Stop();
    event EventHandler Started;
    event EventHandler Stopped;
    event EventHandler Failed;
    event EventHandler Completed;
}
