/*
 * Reads an XML plugin list from an absolute path and turns its entries into assemblies to load.
 * LoadPlugins checks that the file exists, has IocFileParser read it and drop entries whose
 * conditions fail, and then validates each remaining file name. Invalid entries become exceptions
 * collected beside the valid assemblies in a PluginLoadResult, instead of stopping the load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Gardalor;

/// <summary>
/// File listing the external plugins
/// </summary>
class IocFile
{
    /// <summary>
    /// Full path to the IOC file
    /// </summary>
    public string FullPath { get { return _fullPathToIocFile; } }

    private readonly string _fullPathToIocFile;
    private readonly FlagPair _flags;

    public IocFile(string fullPathToIocFile, FlagPair flags)
    {
        if (fullPathToIocFile == null)
            throw new ArgumentNullException("fullPathToIocFile");
        // Relative paths are rejected, so FullPath never depends on the current working directory.
        if (!Path.IsPathRooted(fullPathToIocFile))
            throw new GardalorException("The relative path to the files of the file is transferred to the constructor of the list of external plugins: '" + fullPathToIocFile + "'.Absolute required.");

        _flags = flags;
        _fullPathToIocFile = fullPathToIocFile;
    }

    /// <summary>
    /// Reads the IOC file and returns the plugins listed in it
    /// </summary>
    public PluginLoadResult LoadPlugins()
    {
        var conditionChecker = new PluginConditionChecker(FullPath, _flags);
        // A missing IOC file throws instead of returning an empty result.
        if (!File.Exists(FullPath))
            throw new FileNotFoundException("Ioc file not found on the specified path: '" + FullPath + "' ");

        IocFileParser iocFileParser;
        try
        {
            iocFileParser = IocFileParser.Load(FullPath, conditionChecker);
        }
        catch (Exception ex)
        {
            // Every parse or condition failure surfaces as one GardalorException that wraps the
            // original cause.
            throw new GardalorException("Failed to read the IOC file.Cause: ", ex);
        }

        return FilterPlugins(iocFileParser.Plugins);
    }

    private PluginLoadResult FilterPlugins(IEnumerable<PluginDescriptor> pluginsElements)
    {
        var pluginList = new List<IGardalorAssembly>();
        var exceptions = new List<Exception>();

        foreach (var pluginsFileName in GetFileNamesFromPluginElements(pluginsElements))
        {
            // Surrounding whitespace is trimmed before validation, so " a.dll " is checked as
            // "a.dll".
            var pluginsRelativePath = pluginsFileName.Trim();
            var exception = CheckAssemblyPath(pluginsRelativePath);
            if (exception != null)
            {
                exceptions.Add(exception);
                continue;
            }

            // Rooted names are kept as given, while relative ones are joined to the executable
            // directory. For example, "Plugins\a.dll" becomes that directory followed by
            // "Plugins\a.dll".
            var absolutePathToIocFile = pluginsRelativePath;
            if (!Path.IsPathRooted(absolutePathToIocFile))
                absolutePathToIocFile = Path.Combine(AppEnvironment.ExecutableDirectory, pluginsRelativePath);

            var plugin = new IGardalorAssembly(absolutePathToIocFile);
            pluginList.Add(plugin);
        }
        
        return new PluginLoadResult(pluginList, exceptions);
    }

    private Exception CheckAssemblyPath(string pluginsRelativePathCandidate)
    {
        string extension = Path.GetExtension(pluginsRelativePathCandidate);
        
        // The extension check ignores case, so "A.DLL" passes. A name with no extension gives an
        // empty extension and is rejected.
        if (extension == null || extension.ToLower() != ".dll")
            return new GardalorException("The IOC file specified an invalid extension file (not DLL): '" + pluginsRelativePathCandidate + "'.");

        // Path.Combine returns the candidate unchanged when it is rooted, so absolute names are
        // checked as given.
        var testAssemblyPath = Path.Combine(AppEnvironment.ExecutableDirectory, pluginsRelativePathCandidate);

        if (!File.Exists(testAssemblyPath))
            return new FileNotFoundException("Assembling" + testAssemblyPath + "'The file specified in the IOC file is not found.Ioc file: '" + FullPath + "'.");

        return null;
    }

    private IEnumerable<string> GetFileNamesFromPluginElements(IEnumerable<PluginDescriptor> pluginsElements)
    {
        foreach (var element in pluginsElements)
        {
            var pluginsFileName = element.FileName;
            var pluginsDynamicPath = element.EnvironmentVariable;

            // When a dynamic path is present and its registry value is not blank, that value
            // becomes the directory the file name is joined to; otherwise the name is used as
            // written.
            if (pluginsDynamicPath != null && !string.IsNullOrWhiteSpace(pluginsDynamicPath.Value))
                pluginsFileName = Path.Combine(pluginsDynamicPath.Value, pluginsFileName);

            yield return pluginsFileName;
        }
    }
}
