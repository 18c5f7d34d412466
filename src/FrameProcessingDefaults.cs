/// <summary>
/// Holds static default scale, limit and factor values for frame processing; the fields are public
/// and can be changed.
/// </summary>
public static class FrameProcessingDefaults
{
    public static double DefaultScale = 1.0;
    public static double DefaultLimit = 20;
    public static double DefaultFactor = 2;
}
