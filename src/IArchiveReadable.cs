using System;

/// <summary>
/// Интерфейс кадра кадронакопителя для сохранения AV информации после прокрутки ptz
/// </summary>
public interface IArchiveReadable
{
	/// <summary>
	/// The two members are read-only properties.
	/// </summary>
	bool IsAvailable
	{
		get;
	}

	DateTime ValidUntil
	{
		get;
	}
}
