/*
 * Internal callback pair: one call receives an exception, the other signals completion.
 */
#region

using System;

#endregion

internal interface IErrorHandler
{
    void OnError(Exception ex);

    void OnCompleted();
}
