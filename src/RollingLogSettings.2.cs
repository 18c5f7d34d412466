/*
 * Holds three validated limits for rolling log files. The constructor rejects out-of-range values
 * with ArgumentOutOfRangeException, and the private setters keep the values fixed afterwards.
 */
using System;
public class RollingLogSettings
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

    /// <summary>
    /// Note the argument order: file size comes before the backup count, unlike the property order.
    /// Both sizes must be above zero, while zero backups is allowed. For example, (10, 5, 0) is
    /// accepted, and (10, 0, 3) throws naming maxFileSize.
    /// </summary>
    public RollingLogSettings(int maxLogSize, int maxFileSize, int maxSizeRollBackups)
    {
        if (maxLogSize <= 0)
        {
            throw new ArgumentOutOfRangeException("maxLogSize", "Ðàçìåð âñåõ ëîãîâ äîëæåí áûòü áîëüøå íóëÿ");
        }
        if (maxFileSize <= 0)
        {
            throw new ArgumentOutOfRangeException("maxFileSize", "Ðàçìåð ôàéëà ñ ëîãàìè äîëæåí áûòü áîëüøå íóëÿ");
        }
        if (maxSizeRollBackups < 0)
        {
            throw new ArgumentOutOfRangeException("maxSizeRollBackups", "Êîëè÷åñòâî êîïèé ëîãà íå ìîæåò áûòü ìåíüøå íóëÿ");
        }
        MaxLogSize = maxLogSize;
        MaxFileSize = maxFileSize;
        MaxSizeRollBackups = maxSizeRollBackups;
    }
}
