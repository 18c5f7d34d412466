/// <summary>
/// Open and Close pair driving a service's lifecycle.
/// </summary>
public interface IServiceLifecycle
{
    void Open();
    void Close();
}
