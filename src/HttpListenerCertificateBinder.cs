using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

/// <summary>
/// Binds a certificate to a port for Mono's HttpListener, which takes the certificate of an https port from its own
/// folder when it starts listening: &lt;application data&gt;/.mono/httplistener/&lt;port&gt;.cer (the certificate) and
/// &lt;port&gt;.pvk (its private key in the PVK file format: a header and the key's CryptoAPI private key blob).
/// </summary>
public class HttpListenerCertificateBinder : ICertificateBinder
{
    private const uint PvkMagic = 0xb0b5f11e;
    private const uint KeyExchangeKeyType = 1;

    public void BindCertificate(int port, X509Certificate2 certificate)
    {
        var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "httplistener");
        Directory.CreateDirectory(folder);
        var key = new RSACryptoServiceProvider();
        key.ImportParameters(((RSA)certificate.PrivateKey).ExportParameters(true));
        File.WriteAllBytes(Path.Combine(folder, port + ".pvk"), GetPvk(key.ExportCspBlob(true)));
        File.WriteAllBytes(Path.Combine(folder, port + ".cer"), certificate.Export(X509ContentType.Cert));
    }

    /// <summary>
    /// The PVK header (magic, reserved, key type, not encrypted, no salt, the blob's length) and the blob.
    /// </summary>
    private static byte[] GetPvk(byte[] privateKeyBlob)
    {
        using (var stream = new MemoryStream())
        using (var writer = new BinaryWriter(stream))
        {
            writer.Write(PvkMagic);
            writer.Write(0u);
            writer.Write(KeyExchangeKeyType);
            writer.Write(0u);
            writer.Write(0u);
            writer.Write((uint)privateKeyBlob.Length);
            writer.Write(privateKeyBlob);
            writer.Flush();
            return stream.ToArray();
        }
    }
}
