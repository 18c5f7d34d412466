/*
 * Immutable pair of an enabled flag and an integer limit, both fixed at construction and exposed
 * read-only.
 */
using CommonTools;

public class SecuritySettings
{
    private readonly bool _isEnabled;

    private readonly int _limit;

    public SecuritySettings(bool isEnabled, int limit)
    {
        this._isEnabled = isEnabled;
        this._limit = limit;
    }

    public bool IsEnabled
    {
        get { return this._isEnabled; }
    }

    public int Limit
    {
        get { return this._limit; }
    }
}
