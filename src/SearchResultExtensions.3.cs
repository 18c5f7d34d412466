using System;
using System.DirectoryServices;
using System.Security.Principal;

/// <summary>
/// Методы расширения для результатов поиска в каталоге.
/// </summary>
public static class SearchResultExtensions
{
    /// <summary>
    /// Возвращает SID пользователя, полученного в результате успешного поиска в Active Directory.
    /// </summary>
    /// <remarks>
    /// Если используемые <see cref="System.DirectoryServices.SearchResult"/> не имеют свойства "objectSid",
    /// его необходимо загрузить с помощью <see cref="System.DirectoryServices.DirectorySearcher.PropertiesToLoad"/>.
    /// </remarks>
    /// <param name="result">Результат поиска в каталоге.</param>
    /// <returns>SID пользователя в виде строки.</returns>
    public static string GetSidString(this SearchResult result)
    {
        // The binary SID is read from offset 0, so the whole attribute value must be the SID.
        return
            new SecurityIdentifier(
                GetPropertyValue<byte[]>(result, ObjectSidAttribute), 0).ToString();
    }

    /// <summary>
    /// Возвращает первое значение свойства из результата поиска.
    /// </summary>
    /// <typeparam name="T">Тип, к которому приводится значение свойства объекта, возвращенного 
    /// <see cref="System.DirectoryServices.DirectorySearcher"/>.</typeparam>
    /// <param name="result">Результат поиска в каталоге.</param>
    /// <param name="propertyName">Имя свойства.</param>
    /// <param name="defaultValue">Если свойство не найдено, будет возвращен этот параметр.</param>
    public static T GetPropertyValue<T>(this SearchResult result,
        string propertyName, T defaultValue = null) where T : class
    {
        // For string the caller's default is always replaced by an empty string, so a missing
        // string property never returns null.
        if (typeof(T) == typeof(string))
        {
            defaultValue = string.Empty as T;
        }

        if (!result.Properties.Contains(propertyName))
        {
            return defaultValue;
        }

        // Only the first value of a multi-valued property is returned. A stored value of another
        // type throws InvalidCastException.
        return (T)result.Properties[propertyName][0];
    }

    public const string ObjectSidAttribute = "objectSid";
}
