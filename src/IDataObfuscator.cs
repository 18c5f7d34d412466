using Gardalor;

public interface IDataObfuscator
{
    /// <summary>
    /// Обфусцировать
    /// </summary>
    /// <param name="bytes">Входные байты</param>
    IReferencedBytes Transform(IReferencedBytes bytes);

    byte[] Transform(byte[] bytes);

    /// <summary>
    /// ReverseTransform has only a byte array form; the IReferencedBytes Transform has no
    /// counterpart here.
    /// </summary>
    byte[] ReverseTransform(byte[] bytes);
}
