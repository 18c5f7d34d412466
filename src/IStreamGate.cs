/// <summary>
/// Two-state gate with parameterless Open and Close calls.
/// </summary>
public interface IStreamGate
{
    void Open();

    void Close();
}
