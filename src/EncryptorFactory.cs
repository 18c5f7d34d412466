/*
 * Picks the ArchiveCipher that matches an encryption mode.
 */
using System;

public class EncryptorFactory
{
    public ArchiveCipher CreateEncryptor(
        Gardalor.Cryptography.EncryptionMode encryptionMode, Guid id, string key)
    {
        // The id and key are used only for Aes128, and any mode not listed throws
        // ArgumentOutOfRangeException.
        switch (encryptionMode)
        {
            case Gardalor.Cryptography.EncryptionMode.None:
                return new NoEncryption();
            case Gardalor.Cryptography.EncryptionMode.Aes128:
                return new AesTokenCipher(id, key);
            default:
                throw new ArgumentOutOfRangeException("encryptionMode");
        }
    }
}
