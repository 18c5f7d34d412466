/*
 * Holds a login and password for basic authorization. The password is stored only in encoded form
 * through PasswordProtector and decoded on each read. EmptyCredentials gives credentials for the
 * case where no authorization is required.
 */
using System;
namespace Gardalor.Config.Services
{
    [Serializable]
    [GardalorSerializable]
    public class BasicAuthorizationCredentials
    {
        private string _passwordHash;
        private string _login;

        /// <summary>
        ///     Логин
        /// </summary>
        public string Login
        {
            get
            {
                return _login;
            }
            
            set
            {
                _login = value;
            }
        }

        /// <summary>
        ///     Пароль в открытом виде
        /// </summary>
        public string Password
        {
            get
            {
                // An unset or empty stored value reads back as an empty string, so Decode is only
                // called with a non-empty value.
                if ( string.IsNullOrEmpty( _passwordHash ) )
                {
                    return string.Empty;
                }
            
                return PasswordProtector.Decode(_passwordHash);
            }
            
            set
            {
                // Only the encoded result is kept; no field holds the plain password.
                _passwordHash = PasswordProtector.Encode( value );
            }
        }

        /// <summary>
        ///     Пустые учетные данные.
        ///     Авторизация не требуется
        /// </summary>
        public static BasicAuthorizationCredentials EmptyCredentials
        {
            get
            {
                // A new object is built on every access, so changing one result does not affect
                // others.
                return new BasicAuthorizationCredentials
                    {
                        Login = string.Empty,
                        Password = string.Empty
                    };
            }
        }
    }
}
