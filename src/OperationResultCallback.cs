/// <summary>
/// Callback invoked with an operation's result.
/// </summary>
public delegate void OperationResultCallback(OperationResult result);
