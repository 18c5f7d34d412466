/// <summary>
/// Supplies primary settings as PrimarySettings and secondary settings as an IValueMapper.
/// </summary>
public interface ISettingsProvider
{
    PrimarySettings GetPrimarySettings();
    IValueMapper GetSecondarySettings();
}
