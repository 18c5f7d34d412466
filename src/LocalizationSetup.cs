/*
 * Picks and stores the UI language. InitializeLocalization builds an XML-based provider and loads
 * languages from the executable directory. It selects the saved culture if one can be read, or
 * else the thread's UI culture, and then installs the provider globally. The saved culture is a
 * UTF-8 culture name in a file named language beside the executable; SaveCulture writes it and
 * TryLoadSavedCulture reads it. All three methods log exceptions instead of throwing.
 */
using System;

using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Text;
using System.Threading;
using System.Windows;

using LocalizationManager = Localization.LocalizationManager;

public static class LocalizationSetup
{
    private const string LanguageFileName = "language";

    public static void InitializeLocalization()
    {
        try
        {
            // Fallback culture: en-US when AppEnvironment.HasLornelioName is set, ru-RU otherwise.
            var localizationProvider = new Localization.XmlLocalizationProvider( new CultureInfo( AppEnvironment.HasLornelioName ? "en-US" : "ru-RU" ) );
            localizationProvider.LoadLanguages(AppEnvironment.ExecutableDirectory);

            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                if (TryLoadSavedCulture(out CultureInfo file))
                {
                    culture = file;
                }
            }
            catch(Exception ex)
            {
                LogHost.LogException(ex, "{CA753F8E-CA58-474C-AA81-A3635A6CB1BD}");
            }
            finally
            {
                // Runs even if reading the saved culture throws, so the provider always has a
                // language before it is installed.
                localizationProvider.CurrentLanguage = culture;
            }

            LocalizationManager.Instance.LocalizationProvider = localizationProvider;
        }
        catch ( Exception ex )
        {
            LogHost.LogException(ex, "{B0794E6B-5BE5-4967-B592-61F5F4395645}");
        }
    }

    public static bool TryLoadSavedCulture( out CultureInfo culture )
    {
        culture = null;
        try
        {
            string filePath = Path.Combine(AppEnvironment.ExecutableDirectory, LanguageFileName);

            if (File.Exists(filePath))
            {
                var encoding = TransactionalFile.Read(filePath);
                if (encoding != null)
                {
                    string text = Encoding.UTF8.GetString(encoding);
                    // An unknown culture name makes GetCultureInfo throw; the catch logs it and
                    // the method returns false.
                    culture = CultureInfo.GetCultureInfo(text);
                }
            }
            else
            {
                LogHost.LogWarning($"Failed to open localization file {filePath}");
            }
        }
        catch ( Exception ex )
        {
            LogHost.LogException(ex, "{83437928-BBD2-4A49-B7E9-7FC324F902D0}");
        }

        // False for a missing file, a null read or any exception.
        return culture != null;
    }

    public static void SaveCulture( CultureInfo culture )
    {
        try
        {
            string filePath = Path.Combine(AppEnvironment.ExecutableDirectory, LanguageFileName);

            // The invariant culture has an empty name and is not saved; a null culture throws here
            // and the catch logs it.
            if( String.IsNullOrEmpty(culture.Name))
            {
                return;
            }

            TransactionalFile.Write(filePath, Encoding.UTF8.GetBytes(culture.Name));
        }
        catch ( Exception ex )
        {
            LogHost.LogException(ex, "{A67241CD-A832-4948-8282-7C039C3AFB33}");
        }
    }
}
