/// <summary>
/// Service returning the device source, the archive source and the motion index searcher.
/// </summary>
public interface IDataSourceProvider : Gardalor.IService
{
	IPlanScheduler GetDeviceSource();
	IMotionIndexAnalyzer GetArchiveSource();
	IMotionIndexSearcher GetMotionIndexSearcher();
}
