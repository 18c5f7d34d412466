namespace Gardalor.Config
{
    /// <summary>
    /// Сервис для логина пользователей и аутентификации
    /// </summary>
    public interface IAuthenticator
    {
        /// <summary>
        /// Аутентифицирует пользователя по введенным логину и паролю
        /// </summary>
        /// <returns>Возвращает true в случае успеха, иначе - false</returns>
        bool AuthenticateUser(AuthInfo authInfo);

        /// <summary>
        /// Аутентифицирует суперпользователя по введенным логину и паролю
        /// </summary>
        /// <returns>Возвращает true в случае успеха, иначе - false</returns>
        bool AuthenticateSuperUser(AuthInfo authInfo);
    }
}
