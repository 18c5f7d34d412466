using System;
using System.IO;
using System.Reflection;

using Gardalor;
using Gardalor.Util;

/// <summary>
/// Информация о сборке и её загрузка.
/// </summary>
public class AssemblyReference
{
    private readonly string _name;
    private readonly string _fullPath;
    private readonly string _relativePath;
    private Assembly _assembly;

    /// <summary>
    /// Имя сборки без её расширения.
    /// </summary>
    public string Name
    {
        get { return _name; }
    }

    /// <summary>
    /// Полный путь к сборке.
    /// </summary>
    public string FullPath
    {
        get { return _fullPath; }
    }

    /// <summary>
    /// Путь к сборке относительно корня исполняемой.
    /// </summary>
    public string RelativePath
    {
        get { return _relativePath; }
    }

    /// <summary>
    /// Сборка
    /// </summary>
    internal Assembly Assembly
    {
        get { return GetOrLoadAssembly(); }
    }

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="fullPath">абсолютный путь к исполняемой сборке</param>
    internal AssemblyReference(string fullPath)
    {
        // The path is required to be absolute because RelativePath is computed against the
        // executable directory and Assembly.LoadFrom would otherwise resolve against the current
        // directory.
        if (fullPath == null) {
            throw new ArgumentNullException("fullPath");
        }

        if (!Path.IsPathRooted(fullPath)) {
            throw new GardalorException(string.Format(
                "В конструктор Gardalor сборки передан относительный путь: '{0}'. Требуется абсолютный.", fullPath));
        }

        _fullPath = fullPath;
        _name = Path.GetFileNameWithoutExtension(fullPath);
        // Example: with the executable directory C:\App and the path C:\App\ServerCore.dll, the
        // expected result is "ServerCore.dll".
        _relativePath = PathUtils.MakeRelativePath(
            AppEnvironment.ExecutableDirectory, fullPath);
    }

    /// <summary>
    /// Возвращает типы из сборки, которые наследуют или реализуют T.
    /// </summary>
    public Type[] GetImplementationTypes<T>()
    {
        // Accessing Assembly here triggers the lazy load, so this may throw the load errors below.
        return AssemblyExtensions.GetDerivedTypes<T>(this.Assembly);
    }
    
    public override string ToString()
    {
        return Name;
    }

    /// <summary>
    /// Возвращает сборку или загружает, если она ещё не загружена.
    /// </summary>
    private Assembly GetOrLoadAssembly()
    {
        try {
            // The cache check is not locked, so two threads loading at once can both call
            // LoadFrom; for the same path that yields the same assembly. A failed load leaves the
            // field null, so the next access retries.
            if (this._assembly == null) {
                this._assembly = Assembly.LoadFrom(FullPath);
            }

            return this._assembly;

        } catch (FileNotFoundException exc) {
            var newExc = new GardalorException(string.Format(
                "Не удалось найти сборку '{0}' по указанному пути: '{1}'. Убедитесь в ее наличии.",
                Name, FullPath), exc);
            throw newExc;
            
        } catch (BadImageFormatException exc) {
            var newExc = new GardalorException(string.Format(
                "Попытка загрузить сборку '{0}' по указанному пути: '{1}' тип платформы которой не совпадает с платформой исполняемого приложения.",
                Name, FullPath), exc);
            throw newExc;
            
        } catch (Exception exc) {
            // The message ends with "Причина: " and the cause is carried only as the inner
            // exception, so log the whole chain.
            var newExc = new GardalorException(string.Format(
                "Произошла ошибка при попытке загрузить сборку '{0}' по указанному пути: '{1}'. Причина: ",
                Name, FullPath), exc);
            throw newExc;
        }
    }

}
