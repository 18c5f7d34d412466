/// <summary>
/// Контекст запуска программы.
/// </summary>
public class CommandLineOptions
{
    /// <summary>
    /// Показывает, нужно ли зарегистрировать мета сервисы.
    /// <para>Мета сервисы нужны для самого Gardalor Core.</para>
    /// </summary>
    public bool RegisterMetaServices { get; private set; }

    /// <summary>
    /// Аргументы командной строки.
    /// </summary>
    public string[] Arguments { get; private set; }

    /// <summary>
    /// Инициализирует экземпляр <see cref="CommandLineOptions"/>.
    /// <para>Контекст запуска без параметров.</para>
    /// </summary>
    /// <param name="registerMetaServices">Показывает, нужно ли зарегистрировать мета сервисы.
    /// <para>Мета сервисы нужны для самого Gardalor Core.</para></param>
    public CommandLineOptions(bool registerMetaServices = true)
    {
        // Arguments is never null. With no arguments it is an empty array, so callers can
        // enumerate it without a null check.
        RegisterMetaServices = registerMetaServices;
        Arguments = new string[0];
    }

    /// <summary>
    /// Инициализирует экземпляр <see cref="CommandLineOptions"/>.
    /// <para>Контекст запуска с параметрами из командной строки.</para>
    /// </summary>
    /// <param name="commandLineArgs">Аргументы командной строки.</param>
    /// <param name="registerMetaServices">Показывает, нужно ли зарегистрировать мета сервисы.
    /// <para>Мета сервисы нужны для самого Gardalor Core.</para></param>
    public CommandLineOptions(string[] commandLineArgs, bool registerMetaServices = true)
    {
        if (commandLineArgs == null)
        {
            throw new System.ArgumentNullException("commandLineArgs");
        }

        RegisterMetaServices = registerMetaServices;
        // The caller's array is stored by reference, not copied. Later changes to that array show
        // up in Arguments.
        Arguments = commandLineArgs;
    }
}
