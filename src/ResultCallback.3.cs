/// <summary>
/// Delegate that receives a CallbackResult and returns nothing.
/// </summary>
public delegate void ResultCallback(CallbackResult result);
