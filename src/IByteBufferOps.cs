using Gardalor;

/// <summary>
/// What the archive does to a frame's bytes on their way to and from the disk (PlainCipher leaves
/// them as they are, Aes128Cipher encrypts): Clone on writing, Compress on reading.
/// </summary>
public interface IByteBufferOps
{
    IReferencedBytes Clone(IReferencedBytes bytes);

    byte[] Clone(byte[] bytes);

    byte[] Compress(byte[] bytes);
}
