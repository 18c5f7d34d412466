/*
 * Internal pair of callbacks: one receives an exception, the other signals completion.
 */
using System;

internal interface IErrorHandler
{
    void OnError(Exception exception);
    void OnCompleted();
}
