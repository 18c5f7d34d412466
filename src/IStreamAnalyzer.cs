/// <summary>
/// Analyzes a BMP image stream into a payload writer; numberOfTops defaults to 5 and
/// numberOfDisablingFirstObj defaults to 0.
/// </summary>
public interface IStreamAnalyzer {
    IPayloadWriter AnalyzeStream(System.IO.Stream inputBmpStream, int numberOfTops = 5, int numberOfDisablingFirstObj = 0);
}
