using System.Collections.Generic;

/// <summary>
/// The machine's hardware description: processor and video adapters (what SystemInfoCollector reads).
/// </summary>
public interface IServerComponents
{
	IProcessorInfo GetProcessorInfo();
	IVideoAdapterInfo GetVideoAdapterInfo();
}

public interface IProcessorInfo
{
	string GetProcessorName();
}

public interface IVideoAdapterInfo
{
	IEnumerable<string> GetVideoCards();
}
