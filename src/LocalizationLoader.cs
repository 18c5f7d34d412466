/*
 * Sets up the application's localization provider from XML language files next to the executable,
 * and stores the chosen culture name in a small file there. Initialize falls back to the current
 * UI culture when no saved culture can be read. SaveCulture writes the file that a later
 * Initialize reads.
 */
using System;
using System.IO;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Markup;

using Gardalor;
using Localization;

public static class LocalizationLoader
{
	private const string LanguageSettingFile = "language";

	public static void Initialize()
	{
		try
		{
			var xmlLocalization = new XmlLocalizationProvider(
				new CultureInfo(AppEnvironment.HasLornelioName ? "en-US" : "ru-RU"));
			xmlLocalization.LoadLanguages(AppEnvironment.ExecutableDirectory);
			var selectedCulture = Thread.CurrentThread.CurrentUICulture;
			try
			{
				CultureInfo savedCulture;
				if (TryReadSavedCulture(out savedCulture))
				{
					selectedCulture = savedCulture;
				}
			}
			catch (Exception ex)
			{
				LogHost.LogException(ex, "{CA753F8E-CA58-474C-AA81-A3635A6CB1BD}");
			}
			finally
			{
				// Setting the language in finally means it is assigned even when reading the saved
				// culture throws.
				xmlLocalization.CurrentLanguage = selectedCulture;
			}
			// The provider is published only after its language is set.
			LocalizationManager.Instance.LocalizationProvider = xmlLocalization;
		}
		catch (Exception ex)
		{
			LogHost.LogException(ex, "{B0794E6B-5BE5-4967-B592-61F5F4395645}");
		}
	}

	public static bool TryReadSavedCulture(out CultureInfo culture)
	{
		culture = null;
		try
		{
			var path = Path.Combine(AppEnvironment.ExecutableDirectory, LanguageSettingFile);
			// A missing file is logged as an error and returns false, so the current UI culture
			// stays selected.
			if (File.Exists(path))
			{
				var result = TransactionalFile.Read(path);
				if (result != null)
				{
					var strCulture = Encoding.UTF8.GetString(result);
					// An unknown culture name makes GetCultureInfo throw. The exception is logged
					// and the method returns false.
					culture = CultureInfo.GetCultureInfo(strCulture);
				}
			}
			else
			{
				LogHost.LogErrorMessage(string.Format("Failed to open localization file {0}", path));
			}
		}
		catch (Exception ex)
		{
			LogHost.LogException(ex, "{83437928-BBD2-4A49-B7E9-7FC324F902D0}");
		}

		return culture != null;
	}

	public static void SaveCulture(CultureInfo culture)
	{
		try
		{
			var path = Path.Combine(AppEnvironment.ExecutableDirectory, LanguageSettingFile);
			// The invariant culture has an empty Name, so it is never saved.
			if (string.IsNullOrEmpty(culture.Name))
			{
				return;
			}

			TransactionalFile.Write(path, Encoding.UTF8.GetBytes(culture.Name));
		}
		catch (Exception ex)
		{
			LogHost.LogException(ex, "{A67241CD-A832-4948-8282-7C039C3AFB33}");
		}
	}
}
