public interface ILifecycle
{
    void Start();

    void Stop();
}
