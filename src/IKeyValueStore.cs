/// <summary>
/// Сервис обогащения конфига опциями
/// </summary>
public interface IKeyValueStore {
    /// <summary>
    /// Вставить опцию в конфиг
    /// </summary>
    /// <param name="optionName">Имя запрошенной опции</param>
    /// <param name="optionValue">Значение запрошенной опции</param>
    void SetValue(string optionName, string optionValue);
    /// <summary>
    /// Lets callers check for an option before calling SetValue.
    /// </summary>
    bool HasKey(string optionName);
}
