/*
 * Turns the plugin list of an IoC file into component registrations for assemblies. LoadPlugins
 * checks that the file exists, parses it with IocFileParser and passes its plugin entries on to
 * validation. Each entry's path may get a registry-value prefix, is trimmed, and is checked for a
 * .dll extension and for existence relative to the bin directory. Entries that fail are collected
 * as exceptions instead of thrown, so one bad entry does not stop the others, and the result
 * carries both lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Gardalor;


class IocFileLoader
{
    private readonly string _fullPathToIocFile;
    private readonly StateFlags _stateFlags;

    public string IocFilePath
    {
        get { return _fullPathToIocFile; }
    }


    public IocFileLoader(string rawFullPathToFileIoc, StateFlags stateFlags)
    {
        if(rawFullPathToFileIoc == null)
            throw new ArgumentNullException("fullPathToIocFile");
        // Only absolute IoC file paths are accepted; a relative one throws GardalorException.
        if (!Path.IsPathRooted(rawFullPathToFileIoc))
            throw new GardalorException(string.Format(
                        "В конструктор списка внешних плагинов передан относительный путь до иок файла: '{0}'. Требуется абсолютный.",
                        rawFullPathToFileIoc));

        _stateFlags = stateFlags;
        _fullPathToIocFile = rawFullPathToFileIoc;
    }

    public LoadResult LoadPlugins()
    {
        var context = new IocParseContext(IocFilePath, _stateFlags);
        if (!File.Exists(IocFilePath))
            throw new FileNotFoundException(string.Format("IoC файл не найден по указанному пути: '{0}' ", IocFilePath));

        IocFileParser iocFile;
        try
        {
            iocFile = IocFileParser.LoadFromFile(IocFilePath, context);
        }
        catch (Exception ex)
        {
            // Any parse failure is rethrown as GardalorException, with the original as its inner
            // exception.
            throw new GardalorException("Не удалось прочитать IoC файл. Причина: ", ex);
        }
 
        return GetValidatedPaths(iocFile.Plugins);
    }

    

    LoadResult GetValidatedPaths(IEnumerable<PluginEntry> plugins)
    {
        var paths = new List<ComponentRegistration>();
        var errors = new List<Exception>();

        foreach (var rawString in EnumsRawUriStrings(plugins))
        {
            var preparedString = rawString.Trim();
            // CheckPathString returns the problem as an exception object rather than throwing it,
            // which keeps the loop going.
            var error = CheckPathString(preparedString);
            if (error != null)
            {
                errors.Add(error);
            }
            else
            {
                string path = preparedString;
                // A relative entry such as "Plugins\A.dll" becomes BinDirectory\Plugins\A.dll,
                // while rooted entries, for example ones prefixed from the registry, are kept as
                // they are.
                if (!Path.IsPathRooted(path))
                {
                    path = Path.Combine(AppPaths.BinDirectory, preparedString);
                }

                var assemblyDescriptor = new ComponentRegistration(path);
                paths.Add(assemblyDescriptor);
            }
        }

        return new LoadResult(paths, errors);
    }

    Exception CheckPathString(string path)
    {
        // проверяем, что файл имеет допустимое расширение
        var extension = Path.GetExtension(path);
        // ToLower lets ".DLL" pass, while "A.exe" or a name without an extension is rejected.
        if (extension == null || extension.ToLower() != ".dll")
        {
            return new GardalorException(
                string.Format(
                "В IoC файле указан файл недопустимого расширения (не dll): '{0}'.",
                       path));
        }
        // проверяем, что файл есть
        string combinedPath = Path.Combine(AppPaths.BinDirectory, path);
        if (!File.Exists(combinedPath))
        {
            return new FileNotFoundException(
                string.Format("Сборка '{0}', указанная в IoC файле не найдена. IoC файл: '{1}'.",
                    combinedPath, IocFilePath));
        }

        return null;
    }


    /// <summary>
    /// This is a lazy iterator, so each registry value is read only as the entries are enumerated.
    /// </summary>
    IEnumerable<string> EnumsRawUriStrings(IEnumerable<PluginEntry> plugins)
    {
        foreach (var plugin in plugins)
        {
            string value = plugin.UriString;
            var registryQuery = plugin.RegistryQuery;
            // A non-blank registry value prefixes the entry, so a value of "C:\Vendor" and a uri
            // of "X.dll" give "C:\Vendor\X.dll".
            if (registryQuery != null && !string.IsNullOrWhiteSpace(registryQuery.Value))
            {
                value = Path.Combine(registryQuery.Value, value);
            }

            yield return value;
        }
    }
}
