/*
 * Holds a fixed set of log size limits that the constructor checks: both sizes must be greater
 * than zero and the backup count must not be negative. Zero backups is allowed. Any other value
 * throws ArgumentOutOfRangeException, and the values cannot change after construction.
 */
using System;

public class LogSizeLimits
{
    public int MaxLogSize { get; private set; }

    public int MaxSizeRollBackups { get; private set; }

    public int MaxFileSize { get; private set; }

    public LogSizeLimits(int maxLogSize, int maxFileSize, int maxSizeRollBackups)
    {
        if (maxLogSize <= 0)
            throw new ArgumentOutOfRangeException("maxLogSize", "Размер всех логов должен быть больше нуля");
        if (maxFileSize <= 0)
            throw new ArgumentOutOfRangeException("maxFileSize", "Размер файла с логами должен быть больше нуля");
        if (maxSizeRollBackups < 0)
            throw new ArgumentOutOfRangeException("maxSizeRollBackups", "Количество копий лога не может быть меньше нуля");

        MaxLogSize = maxLogSize;
        MaxFileSize = maxFileSize;
        MaxSizeRollBackups = maxSizeRollBackups;
    }
}
