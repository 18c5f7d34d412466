/// <summary>
/// Service with a settable display name, a read-only description and a reset.
/// </summary>
public interface IStringSettingsService : Gardalor.IService
{
	string DisplayName { get; set; }
	string Description { get; }
	void Reset();
}
