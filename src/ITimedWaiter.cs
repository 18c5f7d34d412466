/*
 * Waits a given number of milliseconds, either blocking or through a configured awaitable.
 */
using System.Runtime.CompilerServices;

public interface ITimedWaiter {
	ConfiguredTaskAwaitable WaitAsync(int milliseconds);
	void Wait(int milliseconds);
}
