/*
 * A pass-through ArchiveCipher: encrypting or decrypting returns the very argument given, and
 * Instance shares one object.
 */
using Gardalor;
using Gardalor.Cryptography;

public class NoEncryption : ArchiveCipher
{
    public static ArchiveCipher Instance => InstanceValue;

    public IReferencedBytes Encrypt(IReferencedBytes data) => data;

    public byte[] Encrypt(byte[] data) => data;

    public byte[] Decrypt(byte[] data) => data;

    private static readonly ArchiveCipher
        InstanceValue = new NoEncryption();
}
