/*
 * Internal sink that receives exceptions, with a separate Initialize method for setup.
 */
using System;

internal interface IErrorSink
{
    void OnError(Exception exception);

    void Initialize();
}
