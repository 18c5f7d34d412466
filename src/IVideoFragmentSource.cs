public interface IVideoFragmentSource {
    System.Collections.Generic.List<Gardalor.Archiving.VideoFragment> GetOriginalFragments(System.Guid srcId, System.DateTime fromTime, System.DateTime toTime, System.Int32 maxObjectsNum, Gardalor.AuthInfo authInfo);
}
