/// <summary>
/// Takes one string message per call.
/// </summary>
public interface IStringSink
{
    void WriteMessage(string path);
}
