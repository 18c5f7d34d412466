/*
 * Wraps an absolute path to an assembly file and loads that assembly lazily. The constructor
 * derives a display name and a path relative to the executable directory, and nothing is loaded
 * then. The first read of Assembly loads the file and caches it, and GetTypes passes that loaded
 * assembly to AssemblyTypeLoader. Any load failure is rethrown as a GardalorException that names
 * the assembly and its path.
 */
using System;
using System.IO;
using System.Reflection;
using Gardalor;
using Gardalor.Util;


public class AssemblyReference
{
  public String Name {
    get { return _name; }
  }


  public String FullPath {
    get { return _fullPath; }
  }


  public String RelativePath {
    get { return _relativePath; }
  }


  /// <summary>
  /// Every read calls LoadAssembly, so the first read may throw, and later reads get the cached
  /// instance.
  /// </summary>
  internal System.Reflection.Assembly Assembly {
		get { return LoadAssembly(); }
	}




  /// <summary>
  /// A null path throws ArgumentNullException and a relative path throws GardalorException. For a
  /// path like C:\app\Basic.dll, Name becomes "Basic".
  /// </summary>
  internal AssemblyReference(String fullPath)
  {
    if (fullPath == null)
      throw new System.ArgumentNullException("fullPath");

    if (!System.IO.Path.IsPathRooted(fullPath))
      throw new GardalorException(String.Format("В конструктор Gardalor сборки передан относительный путь: '{0}'. Требуется абсолютный.", fullPath));

    _fullPath = fullPath;
    _name = System.IO.Path.GetFileNameWithoutExtension(fullPath);
    _relativePath = PathUtils.MakeRelativePath(AppEnvironment.ExecutableDirectory, fullPath);
  }




  public System.Type[] GetTypes<T>()
	{
    return AssemblyTypeLoader.GetTypes<T>(Assembly);
  }




  public override String ToString() {
		return Name;
	}




  private String _name;
	private String _fullPath;
	private String _relativePath;
	private System.Reflection.Assembly _assembly;


  private System.Reflection.Assembly LoadAssembly()
	{
		try
		{
			// A failed load leaves _assembly null, so the next access tries loading again.
			if (_assembly == null)
				_assembly = System.Reflection.Assembly .LoadFrom(FullPath);

			return _assembly;
		}
		catch (System.IO.FileNotFoundException ex)
		{
			// The catches run from the most specific to the most general. The second one handles a
			// file built for another platform, and the last one wraps any other error.
			throw new GardalorException(String.Format("Не удалось найти сборку '{0}' по указанному пути: '{1}'. Убедитесь в ее наличии.", Name, FullPath), ex);
		}
		catch (System.BadImageFormatException ex)
		{
			throw new GardalorException(String.Format("Попытка загрузить сборку '{0}' по указанному пути: '{1}' тип платформы которой не совпадает с платформой исполняемого приложения.", Name, FullPath), ex);
		}
		catch (Exception ex)
		{
			throw new GardalorException(String.Format("Произошла ошибка при попытке загрузить сборку '{0}' по указанному пути: '{1}'. Причина: ", Name, FullPath), ex);
		}
	}
}
