namespace Gardalor
{
    /// <summary>
    /// Turns objects into JSON text and back.
    /// </summary>
    public interface IJsonConverter
    {
        T DeserializeObj<T>(string json);

        string SerializeObj(object obj);
    }
}
