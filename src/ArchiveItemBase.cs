using System;

/// <summary>
/// Base for archive items identified by an id and a timestamp.
/// </summary>
public abstract class ArchiveItemBase : IDisposable
{
	public Guid ItemId;

	public DateTime Timestamp;

	/// <summary>
	/// Releases unmanaged and - optionally - managed resources.
	/// </summary>
	public abstract void Dispose();

	protected ArchiveItemBase(DateTime alarmTime, Guid drvFixId)
	{
		Timestamp = alarmTime;
		ItemId = drvFixId;
	}
}
