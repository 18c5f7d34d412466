using System.Security.Cryptography;
using System.Text;

namespace Gardalor
{
    /// <summary>
    /// MD5 hashes of strings (UTF-8) as lower-case hex, the form in which user and super user passwords are kept.
    /// </summary>
    public static class MD5Helper
    {
        public static string MD5Hash(string text)
        {
            using (var md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
                var builder = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    builder.Append(b.ToString("x2"));
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// An empty password stays empty: a user without a password has an empty hash.
        /// </summary>
        public static string MD5HashWithCheckEmpty(string text)
        {
            return string.IsNullOrEmpty(text) ? string.Empty : MD5Hash(text);
        }
    }
}
