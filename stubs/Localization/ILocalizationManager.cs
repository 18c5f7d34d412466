// Stand-in for the outside localization library's ILocalizationManager (namespace Localization):
// what the program's LocalizationManagerAdapter implements for plug-ins to translate a key.
namespace Localization
{
    public interface ILocalizationManager
    {
        string Translate(string key);
    }
}
