/// <summary>
/// Callback for a stop request that carries a boolean flag named noArchive.
/// </summary>
public delegate void StopRequestedHandler(bool noArchive);
