/*
 * Routes Translate to the LocalizationManager singleton, fetching Instance on each call.
 */
using Localization;

public class LocalizationManagerAdapter : ILocalizationManager {
    public string Translate(string key) {
        return LocalizationManager.Instance.Translate(key);
    }
}
