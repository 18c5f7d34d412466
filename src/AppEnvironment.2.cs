using System;
using System.IO;
using System.Linq;

/// <summary>
/// Хелпер проверки имени макросовского процесса.
/// </summary>
public static class AppEnvironment
{
	/// <summary>
	/// Хелпер проверки по имени фалйа.
	/// </summary>
	public const string ProductName = "Macroscop";

	/// <summary>
	/// Null means not yet computed; once set, by detection or by SetTestEnvironment, the cached
	/// value is returned on every later call.
	/// </summary>
	static bool? isTestEnvironmentInner;

	/// <summary>
	/// Режим оператора.
	/// </summary>
	public static bool IsOperatorMode;

	/// <summary>
	/// Тихий режим.
	/// </summary>
	public static bool IsSilentMode;

	/// <summary>
	/// Запущен ли конфигуратор
	/// </summary>
	public static bool IsConfiguratorRunning;

	static bool? licenceFileExistsInner;

	/// <summary>
	/// Действительна ли лицензия.
	/// </summary>
	public static bool IsLicenseValid
	{
		get
		{
			return LicenseChecker.IsValid();
		}
	}

	/// <summary>
	/// Открыт ли проект тестами (NUnit, ReSharper).
	/// </summary>
	public static bool IsTestEnvironment
	{
		get
		{
			if (isTestEnvironmentInner.HasValue)
			{
				return isTestEnvironmentInner.Value;
			}

			// The path is upper-cased so the substring checks ignore case, e.g. a path containing
			// "nunit-agent" matches "NUNIT".
			string executablePath = PlatformDetector.GetExecutablePath().ToUpper();
			if (executablePath.Contains("NUNIT") || executablePath.Contains("RESHARPER") || executablePath.Contains("VSTEST") || executablePath.Contains("TESTHOST"))
			{
				isTestEnvironmentInner = true;
			}
			else
			{
				// Only reached when no runner name appears in the path; the host file name is then
				// compared without regard to case.
				string fileName = Path.GetFileName(executablePath);
				isTestEnvironmentInner = string.Equals(fileName, "QTAgent32.exe", StringComparison.OrdinalIgnoreCase);
			}

			return isTestEnvironmentInner.Value;
		}
	}

	/// <summary>
	/// Принудительно задаёт признак запуска под тестами.
	/// </summary>
	public static void SetTestEnvironment(bool value)
	{
		// Overrides detection for the rest of the process, even after a value was already cached.
		isTestEnvironmentInner = value;
	}

	public static bool HasMacroscopFix
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// Содержит "Macroscop" или нет в названии образа процесса.
	/// </summary>
	public static bool HasMacroscopName
	{
		get
		{
			int frontIndex = ExecutableName.ToLowerInvariant().IndexOf(
				"macrosco",
				StringComparison.Ordinal);
			int endIndex = ExecutableName.ToLowerInvariant().IndexOf(
				"acroscop",
				StringComparison.Ordinal);

			// The two substrings overlap by seven characters, so a start difference of exactly 1
			// means both come from one contiguous match; only the first occurrence of each is
			// compared.
			return frontIndex >= 0 && endIndex >= 0 && endIndex - frontIndex == 1;
		}
	}

	/// <summary>
	/// Сожержит "LorneLio" или нет в названии образа процесса.
	/// </summary>
	public static bool HasLornelioName
	{
		get
		{
			return ExecutableName.ToLowerInvariant().IndexOf("lornelio", StringComparison.Ordinal) >= 0;
		}
	}

	/// <summary>
	/// Полное имя запущенного приложения (полный путь до exe-шника).
	/// </summary>
	public static string ExecutablePath
	{
		get
		{
			// The empty string marks the cache as unfilled; the underlying path is read once and
			// reused.
			if (MacroscopProcessFullNameInner == "")
			{
				MacroscopProcessFullNameInner = PlatformDetector.GetExecutablePath();
			}
			// для тестов
			if (IsTestEnvironment)
			{
				var uri = new UriBuilder(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
				return Uri.UnescapeDataString(uri.Path);
			}
			else
			{
				return MacroscopProcessFullNameInner;
			}
		}
	}

	/// <summary>
	/// Папка, где лежите запущенный Macroscop или Lornelio по Macroscop SDK.
	/// </summary>
	public static string ExecutableDirectory
	{
		get
		{
			if (MacroscopProcessFolderPathInner == "")
			{
				// Cached on first use; if the test flag changes afterwards, this value keeps
				// whatever path was current at that moment.
				MacroscopProcessFolderPathInner = Path.GetDirectoryName(ExecutablePath);
			}
			return MacroscopProcessFolderPathInner;
		}
	}

	/// <summary>
	/// Название приложения Macrsoscop, который запущен по Macroscop SDK.
	/// </summary>
	public static string ExecutableName
	{
		get
		{
			if (MacroscopProcessNameInner == "")
			{
				MacroscopProcessNameInner = Path.GetFileNameWithoutExtension(ExecutablePath);
			}
			return MacroscopProcessNameInner;
		}
	}

	/// <summary>
	/// Существует ли файл лицензии.
	/// </summary>
	public static bool LicenceFileExists
	{
		get
		{
			// File existence is checked once; a licence file created or deleted later is not seen.
			if (!licenceFileExistsInner.HasValue)
			{
				licenceFileExistsInner = File.Exists(ConfigPaths.LicenceFilePath);
			}

			return licenceFileExistsInner.Value;
		}
	}

	static string MacroscopProcessFullNameInner = "";

	static string MacroscopProcessFolderPathInner = "";

	static string MacroscopProcessNameInner = "";
}
