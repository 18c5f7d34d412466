// LogFilesSizeLimits.cs

/// <summary>
/// Класс с ограничиениями на размер логов, которые будут храниться в архиве
/// </summary>
public class LogRollingConfig
{
	#region Поля и свойства

	/// <summary>
	/// Максимальный размер всех логов
	/// </summary>
	public int MaxLogSize { get; private set; }

	/// <summary>
	/// Максимальный размер файла с логом
	/// </summary>
	public int MaxFileSize { get; private set; }
	
	/// <summary>
	/// Максимальное количество копий лога
	/// </summary>
	public int MaxSizeRollBackups { get; private set; }

	#endregion

	#region Конструкторы

	/// <exception cref="System.ArgumentOutOfRangeException">Подаваемый аргумент меньше ноля.</exception>
	public LogRollingConfig(int maxLogSize, int maxFileSize, int maxSizeRollBackups)
	{
		// Sizes must be strictly positive, so zero is rejected here, while zero backups is
		// accepted below, meaning no rolled copies are kept.
		if (maxLogSize <= 0)
		{
			throw new System.ArgumentOutOfRangeException("maxLogSize", "Размер всех логов должен быть больше нуля");
		}

		if (maxFileSize <= 0)
		{
			throw new System.ArgumentOutOfRangeException("maxFileSize", "Размер файла с логами должен быть больше нуля");
		}

		// Only negative counts fail; this is the one limit where zero is allowed.
		if (maxSizeRollBackups < 0)
		{
			throw new System.ArgumentOutOfRangeException("maxSizeRollBackups", "Количество копий лога не может быть меньше нуля");
		}

		// Assigned only after every check passes, so a failed constructor never leaves a partly
		// filled object.
		MaxLogSize = maxLogSize;
		MaxFileSize = maxFileSize;
		MaxSizeRollBackups = maxSizeRollBackups;
	}

	#endregion
}
