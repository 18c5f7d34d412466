using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Gardalor.Security;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

/// <summary>
/// The server's self-signed SSL certificate, which SslProtectionService asks for when its store holds none: a new
/// RSA key and a certificate of the default certificate name (SslCertificate.DefaultCertName), signed by that key,
/// with the key in it. The certificate is built through BouncyCastle, since Mono can't create one.
/// </summary>
public class SelfSignedCertificateProvider : ICertificateProvider
{
    private const int KeySize = 2048;
    private const int ValidYears = 10;

    public X509Certificate2 GetCertificate()
    {
        var key = new RSACryptoServiceProvider(KeySize);
        var keyPair = DotNetUtilities.GetRsaKeyPair(key);
        var name = new X509Name("CN=" + SslCertificate.DefaultCertName);
        var generator = new X509V3CertificateGenerator();
        generator.SetSerialNumber(BigInteger.ValueOf(DateTime.UtcNow.Ticks));
        generator.SetIssuerDN(name);
        generator.SetSubjectDN(name);
        generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
        generator.SetNotAfter(DateTime.UtcNow.AddYears(ValidYears));
        generator.SetPublicKey(keyPair.Public);
        var certificate = generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", keyPair.Private));

        // Mono can't set a certificate's private key: the two are loaded together from a PKCS #12 file.
        var store = new Pkcs12StoreBuilder().Build();
        store.SetKeyEntry(SslCertificate.DefaultCertName, new AsymmetricKeyEntry(keyPair.Private),
            new[] { new X509CertificateEntry(certificate) });
        using (var stream = new MemoryStream())
        {
            store.Save(stream, new char[0], new SecureRandom());
            return new X509Certificate2(stream.ToArray(), string.Empty, X509KeyStorageFlags.Exportable);
        }
    }
}
