using Gardalor;
using Gardalor.Config;
using Gardalor.DemoMode;

/// <summary>
/// Утилитарные функции для режимов демо-сервера
/// </summary>
public static class DemoSetup
{
    /// <summary>
    /// Текущий режим демо-сервера
    /// </summary>
    public static DemoMode CurrentDemoMode;

    /// <summary>
    /// Адрес демо сервера на время тестового периода
    /// </summary>
    private const string DemoServerAddress = "http://demo-server.example:8080";

    /// <summary>
    /// Имя пользователя с правами для публичного режима
    /// </summary>
    private const string PublicDemoLogin = "root";

    /// <summary>
    /// Имя пользователя с правами для приватного режима
    /// </summary>
    private const string PrivateDemoLogin = "empty";

    /// <summary>
    /// Пароль
    /// </summary>
    private const string PublicDemoPassword = "";

    /// <summary>
    /// Создаем пользователя в зависимости от демо-режима
    /// </summary>
    public static User CreateUser(DemoMode demoMode)
    {
        // Any mode other than Public falls back to the private login.
        var userName = demoMode == DemoMode.Public ? PublicDemoLogin : PrivateDemoLogin;
               
        // The password is an empty string, stored straight into PassHash.
        var user = new User { Name = userName, PassHash = PublicDemoPassword };
        var group = new UserGroup();

        group.GrantDefaultPermissions();

        user.Group = group;
        // Sets shared static state that every later caller reads.
        CurrentDemoMode = demoMode;

        return user;
    }

    public static bool IsDemoConnection(ConnectionSettings connectionSettings)
    {
        // Only private-mode credentials on the fixed demo URL count. Public logins never match,
        // and the URL must match exactly, case and port included.
        return connectionSettings.ServerUrl == DemoServerAddress && 
                connectionSettings.AuthInfo.UserName == PrivateDemoLogin && 
                connectionSettings.AuthInfo.UserType == UserType.Internal;
    }
}
