/*
 * Wraps one assembly file given by an absolute path. Its name and its path relative to the
 * executable directory are derived at construction, and the assembly itself is loaded lazily on
 * first use. FindTypes and LoadedAssembly both go through LoadAssembly, which caches the loaded
 * assembly and turns load failures into GardalorException.
 */
using System;
using System.IO;

using Gardalor;
using Gardalor.Util;

public class PluginAssembly
{
    private readonly string _name;
    private readonly string _fullPath;
    private readonly string _relativePath;
    private System.Reflection.Assembly _assembly;

    public string Name
    {
        get { return _name; }
    }

    public string FullPath
    {
        get { return _fullPath; }
    }

    public string RelativePath
    {
        get { return _relativePath; }
    }

    /// <summary>
    /// Each read may trigger a load and can throw GardalorException.
    /// </summary>
    internal System.Reflection.Assembly LoadedAssembly
    {
        get { return LoadAssembly(); }
    }

    internal PluginAssembly(string fullPath)
    {
        if (fullPath == null)
        {
            throw new ArgumentNullException("fullPath");
        }
        // Relative paths are refused here because Assembly.LoadFrom would otherwise resolve them
        // against the process's current directory rather than a fixed location.
        if (!Path.IsPathRooted(fullPath))
        {
            throw new GardalorException(string.Format("В конструктор Gardalor сборки передан относительный путь: '{0}'. Требуется абсолютный.", fullPath));
        }
        this._fullPath = fullPath;
        // For C:\App\ServerCore.Nh.dll this gives ServerCore.Nh, since only the last extension is
        // removed.
        this._name = Path.GetFileNameWithoutExtension(fullPath);
        this._relativePath = PathUtils.MakeRelativePath(AppEnvironment.ExecutableDirectory, fullPath);
    }

    public Type[] FindTypes<T>()
    {
        return AssemblyExtensions.GetDerivedTypes<T>(this.LoadedAssembly);
    }

    public override string ToString()
    {
        return this.Name;
    }

    private System.Reflection.Assembly LoadAssembly()
    {
        try
        {
            // Only a successful load is stored, so after any exception _assembly stays null and
            // the next read tries LoadFrom again.
            if (this._assembly == null)
            {
                this._assembly = System.Reflection.Assembly.LoadFrom(this.FullPath);
            }
            return this._assembly;
        }
        catch (FileNotFoundException e)
        {
            throw new GardalorException(string.Format("Не удалось найти сборку '{0}' по указанному пути: '{1}'. Убедитесь в ее наличии.",
                this.Name,
                this.FullPath), e);
        }
        catch (BadImageFormatException e)
        {
            throw new GardalorException(string.Format("Попытка загрузить сборку '{0}' по указанному пути: '{1}' тип платформы которой не совпадает с платформой исполняемого приложения.",
                this.Name, this.FullPath), e);
        }
        catch (Exception e)
        {
            // Any other load failure is wrapped the same way, keeping the original exception as
            // the inner one. The two specific catches above have to stay before this general one.
            throw new GardalorException(string.Format("Произошла ошибка при попытке загрузить сборку '{0}' по указанному пути: '{1}'. Причина: ",
                this.Name, this.FullPath), e);
        }
    }
}
