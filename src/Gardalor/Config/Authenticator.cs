using System;
using System.Linq;
#pragma warning disable 1591

namespace Gardalor.Config
{
    /// <summary>
    /// Класс реализует интерфейс для аутентефикации в системе
    /// </summary>
    public class Authenticator : IService, IAuthenticator
    {
        readonly AuthInfo[] _usersAuthInfos;
        readonly string _superUser;
        readonly string _superPassword;

        /// <summary>
        /// Создает экземпляр
        /// </summary>
        /// <param name="usersAuthInfos">Массив данных с информацией об индексах, логинахах и паролях пользователей</param>
        /// <param name="superUser">Логин супервайзера</param>
        /// <param name="superPassword">Пароль супервайзера</param>
        public Authenticator(AuthInfo[] usersAuthInfos, string superUser, string superPassword)
        {
            _usersAuthInfos = usersAuthInfos;
            _superUser = superUser;
            _superPassword = superPassword;
        }
        /// <summary>
        /// Создает экземпляр
        /// </summary>
        /// <param name="userAuthInfos">Массив данных с информацией о логинах и паролях пользователей</param>
        public Authenticator(AuthInfo[] userAuthInfos)
            : this(userAuthInfos, string.Empty, string.Empty){}

        /// <summary>
        /// Производит поиск пользователя по логину и паролю
        /// </summary>
        /// <param name="authInfo">Информация для поиска пользователя</param>
        /// <returns>Результат действия метода. Возвращает true если пользователь найден, иначе false </returns>
        public bool AuthenticateUser(AuthInfo authInfo)
        {
            // The user name is compared with the ordinal == operator, and so is the password. Any
            // matching entry is enough, so duplicate entries are harmless.
            return _usersAuthInfos.Any(user => user.UserName == authInfo.UserName &&
                string.Equals(user.Password, authInfo.Password, StringComparison.Ordinal));
        }

        /// <summary>
        /// Производит поиск суперпользователя по логину и паролю
        /// </summary>
        /// <param name="authInfo">Информация для поиска пользователя</param>
        /// <returns>Результат действия метода. Возвращает true если пользователь найден, иначе false </returns>
        public bool AuthenticateSuperUser(AuthInfo authInfo)
        { 
            // An empty or null supervisor login turns supervisor login off, so an empty user name
            // can never match it.
            if (string.IsNullOrEmpty(_superUser))
                return false;

            return authInfo.UserName == _superUser && 
                string.Equals(authInfo.Password, _superPassword, StringComparison.Ordinal); 
        }

        /// <summary>
        /// Its list holds credentials only, with no blocking, so no user of it is blocked.
        /// </summary>
        public bool IsUserBlocked(AuthInfo authInfo)
        {
            return false;
        }
    }
}
