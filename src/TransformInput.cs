/// <summary>
/// Интерфейс информации об уровнях доступа сессии.
/// </summary>
public interface TransformInput
{
    /// <summary>
    /// Добавить элемент.
    /// </summary>
    /// <param name="item">Элемент.</param>
    /// <returns>Добавленный элемент.</returns>
    CollectionItem Insert(CollectionItem item);

    /// <summary>
    /// Удалить элемент.
    /// </summary>
    /// <param name="item">Элемент.</param>
    /// <returns>Удаленный элемент.</returns>
    CollectionItem Remove(CollectionItem item);

    /// <summary>
    /// Найти элемент по времени.
    /// </summary>
    /// <param name="time">Время.</param>
    /// <returns>Найденный элемент.</returns>
    CollectionItem FindAt(System.DateTime time);

    /// <summary>
    /// Получить все элементы.
    /// </summary>
    /// <returns>Все элементы.</returns>
    System.Collections.Generic.IEnumerable<CollectionItem> GetAll();
}
