/// <summary>
/// What registration modules learn about the host they run in.
/// </summary>
public interface IEnvironment
{
	/// <summary>
	/// True when the licence file is present (see <see cref="AppEnvironment.LicenceFileExists"/>).
	/// </summary>
	bool IsFeatureEnabled();
}
