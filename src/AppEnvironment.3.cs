/*
 * Holds process-wide mode flags and cached facts about the running executable. IsUnderTest decides
 * test mode once from the executable path, unless SetIsUnderTest has already set it.
 * ExecutablePath uses that flag to return the executing assembly's location instead of the host
 * executable. ExecutableDirectory and ExecutableNameWithoutExtension cache whatever ExecutablePath
 * returns on their first read, and the Macroscop and Eocortex checks match against that cached
 * name, so the test flag should be settled before any of them is read.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Localization;
using System.Net.Sockets;
using Gardalor;

public static class AppEnvironment
{
    #region Const
    /// <summary>
    /// Аббревиатура всех Orion-подобных проектов.
    /// </summary>
    public const string ProductName = "MelneDor";
    #endregion

    /// <summary>
    /// Null until it is first computed or set; after that IsUnderTest returns it unchanged.
    /// </summary>
    private static bool? _isUnderTest;

	public static bool IsServiceMode;

	public static bool IsOfflineMode = false;

	public static bool IsConfiguratorRunning = false;

	public static bool IsLightningMode
    {
        get
        {
            return DorveRixLightningConfig.IsEnabled();
        }
    }

	/// <summary>
	/// Признак того, что исполняемый модуль запущен для выполнения unit-тестов.
	/// </summary>
	public static bool IsUnderTest
    {
        get
        {
            if (_isUnderTest != null)
                return _isUnderTest.Value;

            var exeName = Application.ExecutablePath.ToUpper();
            // ToUpper makes these substring checks case-insensitive, so a path containing "nunit"
            // in lower case also matches.
            if (exeName.Contains("NUNIT") || exeName.Contains("RESHARPER") || exeName.Contains("VSTEST"))
                _isUnderTest = true;
            else
            {
                var s = Path.GetFileName(Application.ExecutablePath);
                // This is an exact, case-sensitive comparison of the bare file name.
                _isUnderTest = (s == "QTAgent32.exe");
            }

            return _isUnderTest.Value;
        }
    }

    public static void SetIsUnderTest(bool isUnderTest)
    {
        _isUnderTest = isUnderTest;
    }

    public static bool IsPreviewBuild
    {
        get { return false; }
    }

	/// <summary>
	/// Признак того, что работаем в MacroScop
	/// </summary>
	public static bool IsMacroscopProcess
    {
        get
        {
            var b1 = ExecutableNameWithoutExtension.ToLowerInvariant().IndexOf("macrosco", StringComparison.Ordinal);
            var b2 = ExecutableNameWithoutExtension.ToLowerInvariant().IndexOf("acroscop", StringComparison.Ordinal);
            // True when the first "acroscop" starts one character after the first "macrosco",
            // meaning the two overlap as "macroscop"; for the name "macroscop" the indexes are 0
            // and 1.
            return b1 >= 0 && b2 >= 0 && b2 - b1 == 1;
        }
    }

	/// <summary>
	/// Признак того, что работаем в EOCortex
	/// </summary>
	public static bool IsEocortexProcess
    {
        get
        {
            var b = ExecutableNameWithoutExtension.ToLowerInvariant().IndexOf("eocortex", StringComparison.Ordinal);
            return b >= 0;
        }
    }

	private static string _executablePath = "";
	/// <summary>
	/// Полное имя exe-файла
	/// </summary>
	public static string ExecutablePath
    {
        get
        {
            if (_executablePath == "")
            {
                _executablePath = Application.ExecutablePath;
            }
            // Under test the path is rebuilt from the assembly on every read rather than cached.
            if (IsUnderTest)
            {
                // CodeBase is a file URI, so its Path is still percent-escaped; unescaping turns,
                // for example, %20 back into a space.
                string assemblyLocation = Assembly.GetExecutingAssembly().CodeBase;
                var path = new UriBuilder(assemblyLocation);
                return Uri.UnescapeDataString(path.Path);
            }
            return _executablePath;
        }
    }

	private static string _executableDirectory = "";
	private static string _executableNameWithoutExtension = "";

	/// <summary>
	/// Директория, в которой лежит exe-файл
	/// </summary>
	public static string ExecutableDirectory
    {
        get
        {
            if (_executableDirectory == "")
            {
                _executableDirectory = Path.GetDirectoryName(ExecutablePath);
            }
            return _executableDirectory;
        }
    }

	/// <summary>
	/// Возвращает имя файла, без расширения
	/// </summary>
	public static string ExecutableNameWithoutExtension
    {
        get
        {
            if (_executableNameWithoutExtension == "")
            {
                _executableNameWithoutExtension = Path.GetFileNameWithoutExtension(ExecutablePath);
            }
            return _executableNameWithoutExtension;
        }
    }
}
