/// <summary>
/// Checks one sample against a list, returning a bool and a similarity score through out.
/// </summary>
public interface IFrameComparer
{
    bool IsSimilar(IFrameSample sample, System.Collections.Generic.List<IFrameSample> samples, bool flag, out double similarity);
}
