using System;

namespace Gardalor
{
    /// <summary>
    /// A user's credentials as they travel with requests: name, password (or its hash) and the kind
    /// of user that tells how the password is to be read.
    /// </summary>
    [Serializable, GardalorSerializable]
    public partial class AuthInfo
    {
        /// <summary>
        /// Name of the administrator that a new configuration creates.
        /// </summary>
        private const string DefaultUserName = "root";

        public string UserName { get; set; }

        public string Password { get; set; }

        public UserType UserType { get; set; }

        public bool IsExternalUser { get; set; }

        /// <summary>
        /// Extra data of an outside sign-in, such as its relay state.
        /// </summary>
        public string AdditionalInfo { get; set; }

        public static AuthInfo CreateFromStrings(string login, string password)
        {
            return new AuthInfo { UserName = login, Password = password, UserType = UserType.Internal };
        }

        /// <summary>
        /// The administrator of a new configuration, with an empty password.
        /// </summary>
        public static AuthInfo GetDefault()
        {
            return CreateFromStrings(DefaultUserName, string.Empty);
        }

        public UserType GetUserType()
        {
            return UserType;
        }

        public AuthInfo Clone()
        {
            return (AuthInfo)MemberwiseClone();
        }

        /// <summary>
        /// Equal when name, password and user type are the same.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as AuthInfo;
            return other != null
                && string.Equals(UserName, other.UserName, StringComparison.Ordinal)
                && string.Equals(Password, other.Password, StringComparison.Ordinal)
                && UserType == other.UserType;
        }

        public override string ToString()
        {
            return UserName;
        }

        public override int GetHashCode()
        {
            return (UserName ?? string.Empty).GetHashCode() ^ (int)UserType;
        }
    }
}
