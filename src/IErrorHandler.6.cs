/*
 * Internal handler that is told about an exception and, separately, about recovery.
 */
using System;

internal interface IErrorHandler
{
    void HandleError(Exception exception);
    void OnRecovered();
}
