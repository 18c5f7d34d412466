using System.Runtime.CompilerServices;

// ReSharper disable once CheckNamespace
// ReSharper disable once InconsistentNaming
public interface IDelayedTaskRunner
{
	/// <summary>
	/// Returns a ConfiguredTaskAwaitable, so the implementer fixes the context capture, not the
	/// caller.
	/// </summary>
	ConfiguredTaskAwaitable DelayAsync(int bytesCount);

	void Delay(int bytesCount);
}
