/*
 * Internal observer that receives an exception through OnError or a completion signal through
 * OnCompleted.
 */
using System;

internal interface IErrorObserver
{
    void OnError(Exception exception);
    void OnCompleted();
}
