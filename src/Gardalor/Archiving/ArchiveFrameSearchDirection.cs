namespace Gardalor.Archiving
{
	/// <summary>
	/// Which frame a nearest-frame search in the archive takes.
	/// </summary>
	public enum ArchiveFrameSearchDirection
	{
		First
	}
}
