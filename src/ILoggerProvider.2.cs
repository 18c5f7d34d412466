/*
 * Service that hands out its IMcLogger through a read-only property.
 */
using Gardalor;

public interface ILoggerProvider : IService
{
	IMcLogger Logger { get; }
}
