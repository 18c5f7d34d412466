/// <summary>
/// Callback that receives a track search state result.
/// </summary>
public delegate void ResultCallback(TrackSearchState result);
