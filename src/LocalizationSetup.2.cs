/*
 * Builds the XML localization provider, with en-US or ru-RU as its fallback culture depending on
 * AppEnvironment.HasLornelioName, and loads languages from the executable directory. It then
 * selects the UI culture and installs the provider in LocalizationManager. The culture name is
 * stored as UTF-8 text in a file called language: SaveCulture writes it, and TryLoadSavedCulture
 * reads it back.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using Localization;

public static class LocalizationSetup
{
    private const string LanguageFileName = "language";

    public static void Initialize()
    {
        try
        {
            XmlLocalizationProvider provider = new XmlLocalizationProvider(new CultureInfo(AppEnvironment.HasLornelioName ? "en-US" : "ru-RU"));
            provider.LoadLanguages(AppEnvironment.ExecutableDirectory);
            // The current UI culture is the default and is replaced only when a saved culture
            // loads.
            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                try
                {
                    CultureInfo savedCulture;
                    if (TryLoadSavedCulture(out savedCulture))
                    {
                        culture = savedCulture;
                    }
                }
                catch (Exception ex)
                {
                    ErrorLogger.LogException(ex, "{CA753F8E-CA58-474C-AA81-A3635A6CB1BD}");
                }
            }
            finally
            {
                // The current language is set whether or not reading the saved culture failed.
                provider.CurrentLanguage = culture;
            }

            LocalizationManager.Instance.LocalizationProvider = provider;
        }
        catch (Exception ex)
        {
            ErrorLogger.LogException(ex, "{B0794E6B-5BE5-4967-B592-61F5F4395645}");
        }
    }

    public static bool TryLoadSavedCulture(out CultureInfo culture)
    {
        culture = null;
        try
        {
            string path = Path.Combine(AppEnvironment.ExecutableDirectory, LanguageFileName);
            if (File.Exists(path))
            {
                // A null result from the read leaves culture null, so the method returns false.
                byte[] data = TransactionalFile.ReadAllBytes(path);
                if (data != null)
                {
                    string name = Encoding.UTF8.GetString(data);
                    // An unknown name makes GetCultureInfo throw. The exception is caught below,
                    // culture stays null, and the method returns false.
                    culture = CultureInfo.GetCultureInfo(name);
                }
            }
            else
            {
                ErrorLogger.LogInfo(string.Format("Failed to open localization file {0}", path));
            }
        }
        catch (Exception ex)
        {
            ErrorLogger.LogException(ex, "{83437928-BBD2-4A49-B7E9-7FC324F902D0}");
        }

        return culture != null;
    }

    public static void SaveCulture(CultureInfo culture)
    {
        try
        {
            string path = Path.Combine(AppEnvironment.ExecutableDirectory, LanguageFileName);
            // An empty Name is not written, so the file is not overwritten. A null culture throws
            // inside the try and is only logged.
            if (string.IsNullOrEmpty(culture.Name))
            {
                return;
            }

            TransactionalFile.WriteAllBytes(path, Encoding.UTF8.GetBytes(culture.Name));
        }
        catch (Exception ex)
        {
            ErrorLogger.LogException(ex, "{A67241CD-A832-4948-8282-7C039C3AFB33}");
        }
    }
}
