/// <summary>
/// Module lifecycle: Construct with the locator, then Run, then Release.
/// </summary>
public interface IAppModule
{
    void Construct(IServiceLocator serviceLocator);

    /// <summary>
    /// The notifier passed to Run is the one named for terminating the app.
    /// </summary>
    void Run(IStatusNotifier appTerminator);

    void Release();
}
