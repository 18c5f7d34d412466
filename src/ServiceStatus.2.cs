/*
 * Stores four independent status values (running, priority, paused, locked) as plain fields behind
 * getter and setter pairs. Setters overwrite the field without validation or locking, so any
 * priority is kept as given. Until set, the flags read false and the priority zero.
 */
using System.ServiceModel.Configuration;
using System.ServiceModel;

public class ServiceStatus : Gardalor.IService, IServiceStatusSource
{
    #region IServiceStatusSource members

    private bool _isRunning;
    public bool GetIsRunning()
    {
        return _isRunning;
    }
    public void SetIsRunning(bool isRunning)
    {
        _isRunning = isRunning;
    }

    private int _priority;
    public int GetPriority()
    {
        return _priority;
    }
    public void SetPriority(int priority)
    {
        _priority = priority;
    }

    private bool _isPaused;
    public bool GetIsPaused()
    {
        return _isPaused;
    }
    public void SetIsPaused(bool isPaused)
    {
        _isPaused = isPaused;
    }

    private bool _isLocked;
    public bool GetIsLocked()
    {
        return _isLocked;
    }
    public void SetIsLocked(bool isLocked)
    {
        _isLocked = isLocked;
    }
    #endregion
}
