public interface ITimeRangeProvider
{
    ITimestampRange GetTimeRange();
}
