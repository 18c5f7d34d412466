/// <summary>
/// Converts a FrameData with the help of a time-range navigator and returns a FrameData.
/// </summary>
public interface IFrameConverter
{
    FrameData ConvertFrame(ITimeRangeNavigator navigator, FrameData frame);
}
