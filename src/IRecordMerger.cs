/// <summary>
/// Combines an IItemSeries with an IFramesReceiverProvider and yields another
/// IFramesReceiverProvider.
/// </summary>
public interface IRecordMerger
{
    IFramesReceiverProvider MergeRecords( IItemSeries series, IFramesReceiverProvider receiverProvider );
}
