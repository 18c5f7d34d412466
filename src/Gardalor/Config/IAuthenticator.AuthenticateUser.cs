namespace Gardalor.Config
{
    /// <summary>
    /// Сервис для логина пользователей и аутентификации
    /// </summary>
    public partial interface IAuthenticator
    {
        /// <summary>
        /// Аутентифицирует пользователя по введенным логину и паролю
        /// </summary>
        /// <returns>Возвращает true в случае успеха, иначе - false</returns>
        bool AuthenticateUser(AuthInfo authInfo);
    }
}
