using System;

/// <summary>
/// Defines an internal handler that receives exceptions and performs recovery.
/// </summary>
internal interface IErrorHandler
{
    void HandleError(Exception exception);

    void Recover();
}
