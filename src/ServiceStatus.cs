/// <summary>
/// Holds four separate state values for a service: three flags and a retry count, each read and
/// written through a get and set method pair with no checks. They start as false and zero, and
/// setting one never changes another.
/// </summary>
public class ServiceStatus : Gardalor.IService, IServiceSettings
{
    private bool _isReady;
    private int _retryCount;
    private bool _isPaused;
    private bool _isStopped;

    public bool GetIsReady()
    {
        return _isReady;
    }

    public void SetIsReady(bool value)
    {
        _isReady = value;
    }

    public int GetRetryCount()
    {
        return _retryCount;
    }

    public void SetRetryCount(int value)
    {
        _retryCount = value;
    }

    public bool GetIsPaused()
    {
        return _isPaused;
    }

    public void SetIsPaused(bool value)
    {
        _isPaused = value;
    }

    public bool GetIsStopped()
    {
        return _isStopped;
    }

    public void SetIsStopped(bool value)
    {
        _isStopped = value;
    }
}
