/*
 * Represents one plugin assembly file by its absolute path and loads the assembly lazily. The
 * constructor rejects null or relative paths and derives the name and a path relative to the
 * executable directory. The assembly itself is loaded only when LoadedAssembly is first read, for
 * example through GetTypes, and is then kept for later reads.
 */
using System;
using System.IO;
using System.Reflection;

using Gardalor;
using Gardalor.Util;


public class PluginAssembly {
	public string Name { get { return _name; } }
	public string FullPath { get { return _fullPath; } }
	public string RelativePath {			
		get { return _relativePath; }				
	}
	internal Assembly LoadedAssembly { get { return _getAssembly(); } }

	internal PluginAssembly(string fullPath) {
		if (fullPath == null) {
			throw new System.ArgumentNullException("fullPath");
		}
		if (!Path.IsPathRooted(fullPath)) {
			throw new GardalorException(string.Format("В конструктор Gardalor сборки передан относительный путь: '{0}'. Требуется абсолютный.", fullPath));
		}

		_fullPath = fullPath;
		_name = Path.GetFileNameWithoutExtension(fullPath);
	    _relativePath = PathUtils.MakeRelativePath(AppEnvironment.ExecutableDirectory, fullPath);
	}

	/// <summary>
	/// Each call reads LoadedAssembly, so the first one may throw GardalorException if the file is
	/// missing or cannot be loaded.
	/// </summary>
	public Type[] GetTypes<T>() {
		return AssemblyTypeFinder.GetTypes<T>(LoadedAssembly);
	}

	public override string ToString() {
		return Name;
	}

	private Assembly _getAssembly() {
		try {
			// A failed load leaves the field null, so the next read of LoadedAssembly calls
			// LoadFrom again.
			if (_logicAssembly == null) {
				_logicAssembly = Assembly.LoadFrom(FullPath);
			}
			return _logicAssembly;
		}
		catch (FileNotFoundException ex) {
			throw new GardalorException(string.Format("Не удалось найти сборку '{0}' по указанному пути: '{1}'. Убедитесь в ее наличии.", Name, FullPath), ex);
		}
		catch (Exception ex) {
			// Any other load error, such as a bad image, is wrapped with the same assembly name
			// and path.
			throw new GardalorException(string.Format("Произошла ошибка при попытке загрузить сборку '{0}' по указанному пути: '{1}'. Причина: ", Name, FullPath), ex);
		}
	}

	private readonly string _fullPath;
	private readonly string _name;
	private Assembly _logicAssembly;
	private readonly string _relativePath;
}
