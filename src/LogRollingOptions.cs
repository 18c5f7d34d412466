/// <summary>
/// Holds three validated limits for rolling log files; all setters are private, so the values are
/// fixed once the constructor returns.
/// </summary>
public class LogRollingOptions
{
	private int _maxLogSize;
	private int _maxSizeRollBackups;
	private int _maxFileSize;

	public int MaxLogSize
	{
		get
		{
			return _maxLogSize;
		}
		private set
		{
			_maxLogSize = value;
		}
	}

	public int MaxSizeRollBackups
	{
		get
		{
			return _maxSizeRollBackups;
		}
		private set
		{
			_maxSizeRollBackups = value;
		}
	}

	public int MaxFileSize
	{
		get
		{
			return _maxFileSize;
		}
		private set
		{
			_maxFileSize = value;
		}
	}

	public LogRollingOptions(int maxLogSize, int maxFileSize, int maxSizeRollBackups)
	{
		// Both sizes must be positive, but zero backups is accepted. Checks run in parameter
		// order, so a bad maxLogSize is reported first. The parameter order also differs from the
		// order of the properties.
		if (maxLogSize <= 0) {
			throw new System.ArgumentOutOfRangeException("maxLogSize", "Размер всех логов должен быть больше нуля");
		}
		if (maxFileSize <= 0) {
			throw new System.ArgumentOutOfRangeException("maxFileSize", "Размер файла с логами должен быть больше нуля");
		}
		if (maxSizeRollBackups < 0) {
			throw new System.ArgumentOutOfRangeException("maxSizeRollBackups", "Количество копий лога не может быть меньше нуля");
		}
		MaxLogSize = maxLogSize;
		MaxFileSize = maxFileSize;
		MaxSizeRollBackups = maxSizeRollBackups;
	}
}
