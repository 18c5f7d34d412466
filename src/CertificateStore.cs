/*
 * Wraps one Windows certificate store, chosen by name and location at construction, with lookup,
 * add and remove operations. Every method opens its own X509Store, does one job and disposes it.
 * No handle is held between calls, so changes made elsewhere show up on the next call.
 */
using System;
using System.Security.Cryptography.X509Certificates;

public class CertificateStore
{
    private readonly StoreName _storeName;
    private readonly StoreLocation _storeLocation;

    public CertificateStore(StoreName storeName, StoreLocation storeLocation)
    {
        _storeName = storeName;
        _storeLocation = storeLocation;
    }

    public bool ContainsCertificate(X509Certificate2 certificate)
    {
        // Each certificate is compared through the certificate's own Equals. The loop keeps going
        // after a match, and a null or absent certificate leaves the result false.
        bool found = false;
        using (var store = new X509Store(_storeName, _storeLocation))
        {
            store.Open(OpenFlags.ReadOnly);
            var certEnumer = store.Certificates.GetEnumerator();
            while (certEnumer.MoveNext())
            {
                if (Equals(certEnumer.Current, certificate))
                {
                    found = true;
                }
            }
        }
        return found;
    }

    public X509Certificate2 FindBySubject(string subjectName)
    {
        using (X509Store store = new X509Store(_storeName, _storeLocation))
        {
            store.Open(OpenFlags.ReadOnly);
            var certEnumer = store.Certificates.GetEnumerator();
            while (certEnumer.MoveNext())
            {
                var cert = certEnumer.Current;
                // Subject is the full distinguished name, so subjectName must give the whole name
                // and not just the common name. The comparison ignores case, and the first match
                // in store order is returned, or null when none matches.
                if (String.Equals(cert.Subject, subjectName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return cert;
                }
            }
            return null;
        }
    }

    public X509Certificate2 FindByThumbprint(String thumbPrint)
    {
        using (X509Store store = new X509Store(_storeName, _storeLocation))
        {
            store.Open(OpenFlags.ReadOnly);
            X509Certificate2Collection certCollection = store.Certificates;
            // Passing false as validOnly keeps expired or otherwise invalid certificates in the
            // result; when several match, the first one is returned.
            X509Certificate2Collection currentCerts = certCollection.Find(X509FindType.FindByThumbprint, thumbPrint, false);
            if (currentCerts.Count == 0) return null;
            return currentCerts[0];
        }
    }

    public void AddCertificate(X509Certificate2 certificate)
    {
        using (X509Store store = new X509Store(_storeName, _storeLocation))
        {
            // Adding and removing both need the store opened for writing.
            store.Open(OpenFlags.ReadWrite);
            store.Add(certificate);
        }
    }

    public void RemoveCertificateFromStore(X509Certificate2 certificate)
    {
        using (X509Store store = new X509Store(_storeName, _storeLocation))
        {
            store.Open(OpenFlags.ReadWrite);
            store.Remove(certificate);
        }
    }
}
