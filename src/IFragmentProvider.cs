/// <summary>
/// Returns a source's original video fragments between two times, limited by maxObjectsNum and
/// given auth info.
/// </summary>
public interface IFragmentProvider {
    System.Collections.Generic.List<Gardalor.Archiving.VideoFragment> GetOriginalFragments(System.Guid srcId, System.DateTime fromTime, System.DateTime toTime, int maxObjectsNum, Gardalor.AuthInfo authInfo);
}
