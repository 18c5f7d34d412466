/// <summary>
/// Contract pairing a load call with an unload call, both parameterless and returning nothing.
/// </summary>
public interface IArchiveLoader
{
	void LoadArchive();
	void UnloadAchive();
}
