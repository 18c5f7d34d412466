/*
 * Answers IPluginAppInfo with a constant product name and, for the other four properties, values
 * read on each access from application environment and path settings.
 */
using Gardalor;
using Gardalor.Util;

/// <summary>
/// Информация о реализации приложения.
/// </summary>
public class PluginAppInfo : IPluginAppInfo
{
	public string ProductName
	{
		get
		{
			return "Macroscop";
		}
	}

	public string Company
	{
		get
		{
			return AppEnvironment.ExecutableDirectory;
		}
	}

	public string Copyright
	{
		get
		{
			return AppEnvironment.ExecutableName;
		}
	}

	public string PluginId
	{
		get
		{
			return MacroscopPaths.ServerDataPath;
		}
	}

	public string DataFolder
	{
		get
		{
			return MacroscopPaths.PlansImagesClientPath;
		}
	}
}
