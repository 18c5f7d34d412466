/*
 * Holds server file paths: the config file under the server configs root, and a plans images
 * folder under app data.
 */
using System.IO;

/// <summary>
/// Пути и имена файлов сервера
/// </summary>
public static class ServerPaths
{
	public const string ConfigFileName = "Current.CmnConf";

	public static string PlansImagesDirectory
	{
		get
		{
			// The stored path is reused only while the folder still exists; otherwise the path is
			// rebuilt and the folder recreated, so deleting it at runtime does no harm.
			if (!string.IsNullOrEmpty(_plansImagesDirectory) && Directory.Exists(_plansImagesDirectory))
			{
				return _plansImagesDirectory;
			}

			_plansImagesDirectory = Path.Combine(MacroscopPaths.MacroscopAppDataPath, "PlansImages", "Server");
			if (!Directory.Exists(_plansImagesDirectory))
			{
				Directory.CreateDirectory(_plansImagesDirectory);
			}

			return _plansImagesDirectory;
		}
	}

	public static readonly string ConfigFilePath = Path.Combine(MacroscopPaths.ServerConfigsRootPath, ConfigFileName);

	private static string _plansImagesDirectory = "";
}
