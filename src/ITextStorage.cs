/// <summary>
/// Writes text and checks whether a key is present.
/// </summary>
public interface ITextStorage
{
    void WriteText(string text);

    bool ContainsKey(string key);
}
