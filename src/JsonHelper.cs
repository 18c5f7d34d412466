/*
 * Wraps Json.NET with a few fixed sets of settings. The instance members implement IJsonConverter
 * by forwarding to the static default-settings methods. The other static methods differ in enum
 * handling, date parsing, indentation and whether null or default members are written.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Newtonsoft.Json.Converters;
using Gardalor;

public class JsonHelper
    : IJsonConverter
{
    public static T DeserializeJson<T>(string json)
    {
        return JsonConvert.DeserializeObject<T>(json);
    }

    public static string SerializeJson(object obj)
    {
        return JsonConvert.SerializeObject(obj);
    }

    public T DeserializeObj<T>(string json)
    {
        return DeserializeJson<T>(json);
    }

    public string SerializeObj(object obj)
    {
        return SerializeJson(obj);
    }

    public static T DeserializeJsonFormatted<T>(string json, bool indented)
    {
        // Dates may arrive in any of these three formats, and enum values are read from their
        // names.
        List<string> dateFormats = new List<string> { DateTimeFormats.DateTimeMillisFormat, DateTimeFormats.FullDateTimeFormat, DateTimeFormats.DateTimeMillisZoneFormat };
        List<JsonConverter> converters = new List<JsonConverter> { new StringEnumConverter(), new MultiFormatDateTimeConverter { DateFormats = dateFormats } };
        var format = indented ? Formatting.Indented : Formatting.None;
        var serializerSettings = new JsonSerializerSettings
        {
            Formatting = format,
            Converters = converters
        };

        return JsonConvert.DeserializeObject<T>(json, serializerSettings);
    }

    public static string SerializeJsonFormatted(object obj, bool indented)
    {
        // Enums are written as names; dates use Json.NET's default format, not the three formats
        // that DeserializeJsonFormatted reads.
        List<JsonConverter> converters = new List<JsonConverter> { new StringEnumConverter() };
        var format = indented ? Formatting.Indented : Formatting.None;
        var serializerSettings = new JsonSerializerSettings
        {
            Formatting = format,
            Converters = converters
        };

        return JsonConvert.SerializeObject(obj, serializerSettings);
    }

    public static string SerializeJsonIgnoringDefaults(object obj)
    {
        // Omits members that are null or equal to their type's default, such as 0 or false, so a
        // reader must treat absent members as defaults.
        return JsonConvert.SerializeObject(obj, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore });
    }

    public static T DeserializeJsonIgnoringDefaults<T>(string json)
    {
        return JsonConvert.DeserializeObject<T>(json, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore }) ;
    }

    public static string SerializeObjWithoutNullProperties(object obj)
    {
        var converters = new List<JsonConverter> { new StringEnumConverter() };
        JsonSerializerSettings serializerSettings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, Converters = converters };

        // Output is always indented; nulls are dropped, but default values such as 0 are still
        // written.
        return JsonConvert.SerializeObject(obj, Formatting.Indented, serializerSettings);
    }
}
