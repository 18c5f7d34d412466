/// <summary>
/// Callback signature that receives a single OperationResult and returns nothing.
/// </summary>
public delegate void OperationResultHandler( OperationResult result );
