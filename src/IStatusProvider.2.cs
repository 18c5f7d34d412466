/// <summary>
/// Provides a service status either directly or through a try-pattern token.
/// </summary>
internal interface IStatusProvider
{
	ServiceDescriptor GetStatus();

	bool TryGetStatus(out ServiceToken token);
}
