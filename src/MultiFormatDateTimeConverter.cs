/// <summary>
/// Reads JSON values into DateTime and only deserializes. Values the reader already parsed as
/// DateTime pass straight through. Strings are tried against DateFormats in list order using the
/// invariant culture. WriteJson always throws NotSupportedException.
/// </summary>
class MultiFormatDateTimeConverter : Newtonsoft.Json.JsonConverter
{
    private System.Collections.Generic.List<string> _dateFormats;

    public System.Collections.Generic.List<string> DateFormats
    {
        get { return _dateFormats; }
        set { _dateFormats = value; }
    }

    public override bool CanConvert(System.Type objectType)
    {
        return (objectType == typeof(System.DateTime));
    }

    public override object ReadJson(Newtonsoft.Json.JsonReader reader, System.Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
    {
        if (reader.Value is System.DateTime)
            return reader.Value;
        // A number token makes this cast throw InvalidCastException. A null token gives null text
        // that no format matches, so it ends in the JsonException below. A null DateFormats makes
        // the loop throw.
        string text = (string) reader.Value;
        System.DateTime result;
        foreach (string format in DateFormats)
        {
            // The first format that parses wins, so when two formats could both match a string,
            // list order decides the result.
            if (System.DateTime.TryParseExact(text, format, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out result))
            {
                return result;
            }
        }
        throw new Newtonsoft.Json.JsonException("Unable to parse \"" + text + "\" as a date.");
    }

    public override bool CanRead
    {
        get { return true; }
    }

    public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
    {
        throw new System.NotSupportedException();
    }
}
