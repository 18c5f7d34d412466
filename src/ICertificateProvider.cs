/*
 * Service returning an X509 certificate, which may be null.
 */
using System.Security.Cryptography.X509Certificates;
using JetBrains.Annotations;

public interface ICertificateProvider : Gardalor.IService
{
    [CanBeNull]
    X509Certificate2 GetCertificate();
}
