using System;
using System.Collections.Generic;
using System.IO;
// ReSharper disable once RedundantUsingDirective
using Gardalor;

namespace Gardalor.Core.ExternalPlugins
{
    /// <summary> Список внешних плагинов. </summary>
    internal class IocFile
    {
        private readonly string _fullPath;
        private readonly ToggleState _conditionChecker;

        /// <summary> Полный путь до .ioc каталога внешних плагинов </summary>
        public string FullPath => _fullPath;

        /// <summary> Конструктор </summary>
        /// <param name="fullPathToIocFile">Полный путь до .ioc каталога внешних плагинов</param>
        /// <param name="conditionChecker">Check динамических данных на result</param>
        /// <exception cref="ArgumentNullException"><param name="fullPathToIocFile"></param> null</exception>
        /// <exception cref="GardalorException">Передан относительный путь</exception>
        public IocFile(string fullPathToIocFile, ToggleState conditionChecker)
        {
            if (fullPathToIocFile == null)
            {
                throw new ArgumentNullException(nameof(fullPathToIocFile));
            }

            // Only rooted paths are accepted, so the .ioc location never depends on the current
            // working directory.
            if (!Path.IsPathRooted(fullPathToIocFile))
            {
                throw new GardalorException($"В конструктор списка внешних плагинов передан относительный путь до иок файла: '{fullPathToIocFile}'. Требуется абсолютный.");
            }

            _conditionChecker = conditionChecker;
            _fullPath = fullPathToIocFile;
        }

        /// <summary> Загрузка внешних плагинов в домен </summary>
        /// <returns>Загрузчик плагинов</returns>
        /// <exception cref="FileNotFoundException">Файл .ioc не существует</exception>
        /// <exception cref="GardalorException">В .ioc файле указаны файлы с недопустимым расширением</exception>
        public IocLoadResult LoadPlugins()
        {
            // The checker is built before the existence check, so building it must not need the
            // file to exist.
            var conndition = new IConditionChecker(FullPath, _conditionChecker);
            if (!File.Exists(FullPath))
            {
                throw new FileNotFoundException($"IoC файл не найден по указанному пути: '{FullPath}' ");
            }
            PluginsConfig loaderFromXml;
            try
            {
                // Every load failure, including parse, enum and null-element errors, is rethrown
                // as GardalorException with the original exception as the inner one.
                loaderFromXml = PluginsConfig.Load(FullPath, conndition);
            }
            catch (Exception e)
            {
                throw new GardalorException("Не удалось прочитать IoC файл. Причина: ", e);
            }


            return this.ToLoader(loaderFromXml.Plugins);
        }

        /// <summary>
        /// Invalid entries do not stop the load. Each one adds an exception to the result and is
        /// skipped, so a result can hold both files and errors.
        /// </summary>
        private IocLoadResult ToLoader(IEnumerable<PluginElement> pluginDescriptions)
        {
            var files = new List<PluginAssembly>();
            var exceptions = new List<Exception>();
            var assemblyPaths = this.GetAssemblyPaths(pluginDescriptions);
            foreach (var assemblyPath in assemblyPaths)
            {
                // Whitespace around the name is trimmed before the extension and existence checks.
                var path = assemblyPath.Trim();

                var savePathException = this.IsPathSavety(path);
                if (savePathException != null)
                {
                    exceptions.Add(savePathException);
                    continue;
                }

                var filePath = path;
                // Relative paths resolve against the executable directory, the same base
                // IsPathSavety used for its existence check.
                if (Path.IsPathRooted(filePath) == false)
                {
                    filePath = Path.Combine(AppEnvironment.ExecutableDirectory, path);
                }
                var file = new PluginAssembly(filePath);
                files.Add(file);
            }

            return new IocLoadResult(files, exceptions);
        }

        /// <summary> Проверка что расширение файла .dll и файл существует </summary>
        private Exception IsPathSavety(string path)
        {
            var extention = Path.GetExtension(path);
            // The extension check is case-insensitive, so "A.DLL" passes. A name with no extension
            // returns an empty string and is rejected.
            if (extention == null || extention.ToLower() != ".dll")
            {
                return new GardalorException($"В IoC файле указан файл недопустимого расширения (не dll): '{path}'.");
            }

            // If path is already rooted, Path.Combine returns path itself, so absolute entries are
            // checked as given.
            var filePath = Path.Combine(AppEnvironment.ExecutableDirectory, path);
            if (File.Exists(filePath) == false)
            {
                return new FileNotFoundException($"Сборка '{filePath}', указанная в IoC файле не найдена. IoC файл: '{FullPath}'.");
            }

            return null;
        }

        private IEnumerable<string> GetAssemblyPaths(IEnumerable<PluginElement> pluginDescriptions)
        {
            foreach (var pluginDescription in pluginDescriptions)
            {
                var nameFile = pluginDescription.FileName;
                var path = pluginDescription.DynamicPath; // обработан result, если есть dynamicPath - проверен и не content пути

                // Value is read twice, and each read queries the registry again.
                if (path != null && string.IsNullOrWhiteSpace(path.Value) == false)
                {
                    // Example: a value of "C:\Ext" with file "p.dll" gives "C:\Ext\p.dll".
                    nameFile = Path.Combine(path.Value, nameFile);
                }

                yield return nameFile;
            }
        }
    }
}
