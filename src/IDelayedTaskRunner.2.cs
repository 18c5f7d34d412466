/*
 * Delay returns a ConfiguredTaskAwaitable, so awaiting it follows the implementation's
 * ConfigureAwait choice.
 */
using System.Runtime.CompilerServices;

public interface IDelayedTaskRunner {
    ConfiguredTaskAwaitable Delay(int milliseconds);

    void SetDelay(int milliseconds);
}
