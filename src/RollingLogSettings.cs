/*
 * Immutable size limits for rolling log files, checked in the constructor: the total log size and
 * the per-file size must be positive, while the backup count may be zero.
 */
using System;

public class RollingLogSettings
{
  public int MaxLogSize { get; private set; }
  public int MaxFileSize { get; private set; }
  public int MaxSizeRollBackups { get; private set; }

  public RollingLogSettings(int _maxLogSize, int _maxFileSize, int _maxSizeRollBackups)
  {
    if (_maxLogSize <= 0)
      throw new ArgumentOutOfRangeException("maxLogSize", "The size of all logs should be greater than zero");
    if (_maxFileSize <= 0)
      throw new ArgumentOutOfRangeException("maxFileSize", "The file size with the logs must be greater than zero");
    // Only negative counts are rejected; zero backups is accepted.
    if (_maxSizeRollBackups < 0)
      throw new ArgumentOutOfRangeException("maxSizeRollBackups", "The number of copies of the log can be less than zero");

    MaxLogSize = _maxLogSize;
    MaxFileSize = _maxFileSize;
    MaxSizeRollBackups = _maxSizeRollBackups;
  }

}
