/// <summary>
/// Returns the current StatusInfo through a single method.
/// </summary>
public interface IStatusProvider {
	StatusInfo GetCurrentStatus();
}
