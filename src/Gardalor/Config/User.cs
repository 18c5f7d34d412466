/*
 * Describes a configured user: id, name, stored password hash, group, creation time, comment and
 * blocked flag. Virtual members let subclasses change the display name, the external and union
 * flags and the auth info. A password enters through ApplyPassword, which stores a hash, and
 * CheckCredentials compares a supplied hash against it. After deserialization an empty id is
 * replaced with a new one and the obsolete sourcePassword field is cleared.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace Gardalor.Config
{
    [Serializable]
    [GardalorSerializable]
    public class User
    {
        /// <summary>
        /// The initializer gives each new user its own id; an empty id after loading is handled in
        /// OnDeserializedMethod.
        /// </summary>
        [OptionalField]
        private Guid id = Guid.NewGuid();

        private string name = string.Empty;
        [OptionalField]
        private string password = string.Empty;
        [Obsolete]
        [OptionalField]
        private string sourcePassword;
        private UserGroup group;
        [OptionalField]
        private DateTime _creationDateUtc = DateTime.UtcNow;
        [OptionalField]
        private string _comment;
        [OptionalField]
        private bool _isBlocked;

        public Guid Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        /// <summary>
        /// The backing field is named password but holds a hash: ApplyPassword stores the result of
        /// MD5HashWithCheckEmpty here, and CheckCredentials compares against it.
        /// </summary>
        public string PassHash
        {
            get
            {
                return password;
            }
            set
            {
                password = value;
            }
        }

        public UserGroup Group
        {
            get
            {
                return group;
            }
            set
            {
                group = value;
            }
        }

        /// <summary>
        /// A never-set date (DateTime.MinValue) yields an empty string. Otherwise the UTC time is
        /// converted to local time and formatted in the current culture, so the text differs
        /// between machines and locales.
        /// </summary>
        public string CreationDateUtcInCurrentCulture
        {
            get
            {
                if (_creationDateUtc != DateTime.MinValue)
                {
                    return _creationDateUtc.ToLocalTime().ToString(CultureInfo.CurrentCulture);
                }
                return string.Empty;
            }
        }

        public string Comment
        {
            get
            {
                return _comment;
            }
            set
            {
                _comment = value;
            }
        }

        public bool IsBlocked
        {
            get
            {
                return _isBlocked;
            }
            set
            {
                _isBlocked = value;
            }
        }

        public virtual string DisplayName
        {
            get
            {
                return name;
            }
        }

        public virtual bool IsExternal { get { return false; } }

        public virtual bool IsUnionUser { get { return false; } }

        /// <summary>
        /// Runs after each load: an empty id gets a new Guid, so every loaded user has a non-empty
        /// id, and sourcePassword is set to null.
        /// </summary>
        [OnDeserialized]
        private void OnDeserializedMethod(StreamingContext context)
        {
            if (id == Guid.Empty)
            {
                id = Guid.NewGuid();
            }

            sourcePassword = null;
        }

        /// <summary>
        /// Null becomes empty and outer whitespace is trimmed before hashing, so " abc " and "abc"
        /// produce the same hash.
        /// </summary>
        public void ApplyPassword(string realPassword)
        {
            realPassword = realPassword ?? string.Empty;
            PassHash = MD5Helper.MD5HashWithCheckEmpty(realPassword.Trim());
        }

        /// <param name="userPassword">Must be MD5-hash</param>
        internal bool CheckCredentials(string userName, string userPassword)
        {
            // The name has to match exactly and case-sensitively, while the hash comparison
            // ignores case, so upper- and lower-case hex digits match; two null hashes also
            // compare equal.
            if (Name != userName)
            {
                return false;
            }

            if (string.Compare(PassHash, userPassword, true) == 0)
            {
                return true;
            }

            // Also accepts the login when one side is null or empty and the other equals the fixed
            // hash constant, in either direction.
            if (string.IsNullOrEmpty(PassHash) &&
                    string.Compare(userPassword, "d4703f297aedf447c7dd85db46a3d075", true) == 0 ||
                string.IsNullOrEmpty(userPassword) &&
                    string.Compare(PassHash, "d4703f297aedf447c7dd85db46a3d075", true) == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Password carries the stored hash, not plain text; in this base version UserType is
        /// Internal, and IsExternalUser follows the virtual IsExternal.
        /// </summary>
        public virtual AuthInfo GetAuthInfo()
        {
            return new AuthInfo()
            {
                UserName = Name,
                Password = PassHash,
                IsExternalUser = IsExternal,
                UserType = UserType.Internal
            };
        }

        /// <summary>
        /// Copies name, comment, hash, blocked flag, id and group; the creation date is not copied,
        /// and a null other throws NullReferenceException.
        /// </summary>
        public void CopyWithId(User other)
        {
            Name = other.name;
            Comment = other.Comment;
            PassHash = other.PassHash;
            IsBlocked = other.IsBlocked;

            Id = other.Id;
            Group = other.Group;
        }
    }
}
