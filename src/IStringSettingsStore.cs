/// <summary>
/// Stores a group name for each user name and reports whether a user has one.
/// </summary>
public interface IStringSettingsStore
{
    void SetValue(string userName, string groupName);

    bool HasValue(string userName);
}
