using System;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using Gardalor.Config;

namespace Gardalor.ActiveDirectory
{
    /// <summary>
    /// Пользователь Active Directory: a user who signs in with a domain account, "user@domain" or
    /// "DOMAIN\user". The server binds to the directory with the account and its password; the
    /// password is kept only in memory and travels between processes encrypted for the current
    /// account of the machine.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ActiveDirectoryUser : User
    {
        [OptionalField]
        private string _objectSid;

        [NonSerialized]
        private string _domainPassword;

        public ActiveDirectoryUser(string fullUserName, string domainPassword)
            : this(fullUserName, domainPassword, null)
        {
        }

        public ActiveDirectoryUser(string fullUserName, string domainPassword, string objectSid)
        {
            Name = fullUserName;
            _domainPassword = domainPassword;
            _objectSid = objectSid;
        }

        public string FullUserName
        {
            get { return Name; }
        }

        /// <summary>
        /// The domain part of the account name, or an empty string when the name has none.
        /// </summary>
        public string Domain
        {
            get
            {
                string name = Name ?? string.Empty;
                int at = name.LastIndexOf('@');
                if (at >= 0)
                    return name.Substring(at + 1);
                int slash = name.IndexOf('\\');
                return slash >= 0 ? name.Substring(0, slash) : string.Empty;
            }
        }

        /// <summary>
        /// The plain password the directory is bound with.
        /// </summary>
        public string DomainPassword
        {
            get { return _domainPassword; }
        }

        /// <summary>
        /// The account's security identifier in the directory; null until it is looked up.
        /// </summary>
        public string ObjectSid
        {
            get { return _objectSid; }
        }

        public override bool IsExternal { get { return true; } }

        public override AuthInfo GetAuthInfo()
        {
            return new AuthInfo
            {
                UserName = Name,
                Password = GetEncryptedPassword(_domainPassword),
                IsExternalUser = true,
                UserType = UserType.ActiveDirectoryWithEncryptedPassword
            };
        }

        /// <summary>
        /// The configured user or group that a sign-in matched, as a user who signed in with the
        /// account and password of authInfo: it keeps the group and Id of the configured one.
        /// </summary>
        public static ActiveDirectoryUser CreateFromExistingWithNewAuthInfo(User user, AuthInfo authInfo)
        {
            return new ActiveDirectoryUser(authInfo.UserName, authInfo.GetActualPassword())
            {
                Group = user.Group,
                Id = user.Id
            };
        }

        public static string GetEncryptedPassword(string password)
        {
            if (password == null)
                return null;
            byte[] encrypted = ProtectedData.Protect(Encoding.UTF8.GetBytes(password), null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(encrypted);
        }

        public static string GetDecryptedPassword(string encryptedPassword)
        {
            if (string.IsNullOrEmpty(encryptedPassword))
                return encryptedPassword;
            byte[] decrypted = ProtectedData.Unprotect(Convert.FromBase64String(encryptedPassword), null, DataProtectionScope.CurrentUser);
            return Encoding.UTF8.GetString(decrypted);
        }
    }
}
