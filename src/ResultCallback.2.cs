/// <summary>
/// Delegate receiving one cross-camera search result; it is the callback type StartSearch takes.
/// </summary>
public delegate void ResultCallback(CrossCameraSearchResult result);
