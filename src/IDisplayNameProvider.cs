/*
 * Service that exposes one read-only display name string.
 */
using Gardalor;

public interface IDisplayNameProvider : IService
{
	string DisplayName { get; }
}
