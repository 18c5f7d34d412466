/*
 * Implements ILocalizationManager by forwarding every key to
 * LocalizationManager.Instance.Translate.
 */
using Localization;

public class LocalizationManagerAdapter : ILocalizationManager
{
    public string Translate(string key)
    {
        return LocalizationManager.Instance.Translate(key);
    }

}
