public interface ICertificateStore : Gardalor.IService {
    void InstallCertificate(System.Int32 port, System.Security.Cryptography.X509Certificates.X509Certificate2 certificate);
}
