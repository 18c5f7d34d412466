// Stand-in for the outside localization library's LocalizationManager (namespace Localization):
// the process-wide translator. It asks its provider for a key's text in the current language; with no
// provider, or no text for the key, it gives the key itself.
using System.Globalization;
using System.Threading;

namespace Localization
{
    public sealed class LocalizationManager
    {
        private static readonly LocalizationManager instance = new LocalizationManager();

        private volatile XmlLocalizationProvider localizationProvider;

        private LocalizationManager()
        {
        }

        public static LocalizationManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Setting a provider switches every later Translate to its tables and its current language.
        /// </summary>
        public XmlLocalizationProvider LocalizationProvider
        {
            get { return localizationProvider; }
            set { localizationProvider = value; }
        }

        /// <summary>
        /// The provider's current language, or the thread's UI culture while no provider is set.
        /// </summary>
        public CultureInfo CurrentLanguage
        {
            get
            {
                var provider = localizationProvider;
                return provider != null ? provider.CurrentLanguage : Thread.CurrentThread.CurrentUICulture;
            }
        }

        public string Translate(string key)
        {
            if (key == null)
            {
                return null;
            }

            var provider = localizationProvider;
            string text = provider != null ? provider.Translate(key) : null;
            return text ?? key;
        }
    }
}
