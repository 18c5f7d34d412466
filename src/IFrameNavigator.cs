/*
 * Disposable stepper that returns the decoded frame after moving one step, forward by default, or
 * a given count of steps.
 */
using System;

public interface IFrameNavigator : IDisposable
{
    IDecodedFrame Move(bool forward = true);

    IDecodedFrame Move(int count);
}
