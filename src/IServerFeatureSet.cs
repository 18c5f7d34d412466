/*
 * Service handing out server feature objects: plan scheduler, channel access, video wall info,
 * similarity matcher, pattern index builder and report info.
 */
using Gardalor;
using Gardalor.Logger;

#pragma warning disable 612

public interface IServerFeatureSet : IService
{
    IPlanScheduler GetPlanScheduler();
    IBlockProcessor GetChannelAccess();
    VideoWallInfo GetVideoWallInfo();
    ISimilarityMatcher GetSystemInfo();
    IPatternIndexBuilder GetPatternIndexBuilder();
    ReportInfo GetReportInfo();
}
