/*
 * Encryption choice: None, the default 0, or Aes128 at 1.
 */
using System.Diagnostics.CodeAnalysis;

namespace Gardalor.Cryptography
{
    public enum EncryptionMode
    {
        None = 0,
        Aes128 = 1
    }
}
