/// <summary>
/// Exposes ArchiveThinner.TasksState as this analyser's task state.
/// </summary>
internal sealed class ThinningStatusAnalyser : IChannelAnalyser
{
	public int TasksState
	{
		get { return ArchiveThinner.TasksState; }
	}
}
