/*
 * Internal contract pairing exception handling with a separate Recover step.
 */
using System;

internal interface IErrorHandler
{
    void HandleError(Exception exception);

    void Recover();
}
