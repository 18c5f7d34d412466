/// <summary>
/// Callback that receives one DecodeResult and returns nothing; ICrossCameraSearch.StartSearch
/// accepts one.
/// </summary>
public delegate void DecodeCompletedHandler(DecodeResult result);
