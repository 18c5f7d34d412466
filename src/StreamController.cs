/// <summary>
/// Сервис получения хэша конфигурации уст-тва
/// </summary>
public interface StreamController
{
	/// <summary>
	/// This returns a sync context, not a hash string.
	/// </summary>
	IUiSyncContext GetStatus();
}
