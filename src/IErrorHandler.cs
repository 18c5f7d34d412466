/*
 * Internal contract with separate steps for handling an exception and for recovering.
 */
using System;

internal interface IErrorHandler
{
    void HandleError(Exception exception);
    void Recover();
}
