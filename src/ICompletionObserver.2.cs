/*
 * Internal observer that is told of an error or of completion.
 */
using System;

internal interface ICompletionObserver
{
    void OnError(Exception exception);

    void OnCompleted();
}
