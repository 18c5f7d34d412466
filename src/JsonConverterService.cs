using Newtonsoft.Json;
using Gardalor;

public class JsonConverterService : IJsonConverter
{
    /// <summary>
    /// Десериализует класс из строки json
    /// </summary>
    /// <typeparam name="T">Тип десериализованного класса</typeparam>
    /// <param name="json">строка с описанием класса в json</param>
    /// <returns>созданный объект</returns>
    public static T DeserializeDefault<T>(string json)
    {
        return JsonConvert.DeserializeObject<T>(json);
    }

    /// <summary>
    /// Сериализует класс в json строку(Можно использовать за пределами шаблонизированного класса)
    /// </summary>
    /// <param name="obj">сериализуемый класс</param>
    /// <returns>сгенерированная строка</returns>
    public static string SerializeDefault(object obj)
    {
        return JsonConvert.SerializeObject(obj);
    }

    public T DeserializeObj<T>(string json)
    {
        return JsonConverterService.DeserializeDefault<T>(json);
    }

    public string SerializeObj(object obj)
    {
        return JsonConverterService.SerializeDefault(obj);
    }

    /// <summary>
    /// Indentation is the only setting that differs, and everything else uses Json.NET defaults.
    /// </summary>
    public string SerializeWithIndent(object obj, bool indent)
    {
        if (!indent)
        {
            return JsonConvert.SerializeObject(obj);
        }

        var settings = new JsonSerializerSettings()
        {
            Formatting = Formatting.Indented,
        };

        return JsonConvert.SerializeObject(obj, settings);
    }

    /// <summary>
    /// Сериализует класс в компактную json строку, пропуская null и значения по умолчанию(Можно использовать за пределами шаблонизированного класса)
    /// </summary>
    /// <param name="obj">сериализуемый класс</param>
    /// <returns>сгенерированная строка</returns>
    public static string SerializeCompact(object obj)
    {
        // Properties that are null or equal to their default value (0, false) are left out, so the
        // reader cannot tell "absent" from "default".
        var settings = new JsonSerializerSettings()
        {
            NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Ignore
        };

        return JsonConvert.SerializeObject(obj, Formatting.None, settings);
    }

    /// <summary>
    /// Десериализует класс из строки json, пропуская null и значения по умолчанию
    /// </summary>
    /// <typeparam name="T">Тип десериализованного класса</typeparam>
    /// <param name="json">строка с описанием класса в json</param>
    /// <returns>созданный объект</returns>
    public static T DeserializeIgnoreNulls<T>(string json)
    {
        // Nulls and default values in the input are not assigned, so members keep their
        // initializer values.
        var settings = new JsonSerializerSettings()
        {
            NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Ignore
        };

        return JsonConvert.DeserializeObject<T>(json, settings);
    }
}
