/// <summary>
/// Представляет класс, поведением которого управляет приложение.
/// </summary>
public interface IModule {
	/// <summary>
	/// The module's lifecycle is Construct, then Run, then Release. Run receives the notifier the
	/// app uses for termination.
	/// </summary>
	void Construct(IServiceLocator serviceLocator);

	void Run(IMessageNotifier appTerminator);

	void Release();
}
