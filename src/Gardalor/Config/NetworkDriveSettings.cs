/*
 * Stores one network share to map: drive letter, UNC share path, user name, extra parameters and a
 * password. The password is kept as a UTF-16 byte array and exposed as a string, and both null and
 * empty input are stored as a null array.
 */
using System;
using System.Text;

namespace Gardalor.Config
{
    [GardalorSerializable]
    [Serializable()]
    public class NetworkDriveSettings
    {
        /// <summary>
        /// Буква диска, к которому осуществляется подключение
        /// </summary>
        private string driveLetter = "Z:\\";
        public string DriveLetter
        {
            get { return driveLetter; }
            set { driveLetter = value; }
        }

        /// <summary>
        /// Сетевой путь для подключения
        /// </summary>
        private string sharedPath = @"\\server\shared";
        public string SharedPath
        {
            get { return sharedPath; }
            set { sharedPath = value; }
        }

        /// <summary>
        /// Пароль для доступа
        /// </summary>
        private byte[] password;
        /// <summary>
        /// Round trip: setting "" or null stores null, and reading it back returns String.Empty,
        /// never null. Any other string comes back unchanged.
        /// </summary>
        public string Password
        {
            get
            {
                if (this.password == null)
                {
                    return String.Empty;
                }
                else
                {
                    // Encoding.Unicode is UTF-16 little-endian, the same encoding the setter uses,
                    // so the bytes decode to the original text.
                    return Encoding.Unicode.GetString(password);
                }
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    this.password = null;
                }
                else
                {
                    this.password = Encoding.Unicode.GetBytes(value);
                }
            }
        }

        /// <summary>
        /// Имя пользователя для доступа
        /// </summary>
        private String username;
        public String Username
        {
            get { return username; }
            set { username = value; }
        }

        /// <summary>
        /// Дополнительные параметры для подключения
        /// </summary>
        private String additionalParams;
        public String AdditionalParams
        {
            get { return additionalParams; }
            set { additionalParams = value; }
        }
    }
}
