/// <summary>
/// Fixed catalogue of smoke markers, each an eight-character code paired with a text message. The
/// constructor is private, so the only instances are the static ones defined here, grouped into
/// nested static classes. SmokeTests remembers markers by code, so codes must stay distinct across
/// all groups while messages may repeat.
/// </summary>
public class SmokeMarker
{
    private readonly string _code;
    private readonly string _message;

    public string Code {
        get { return _code; }
    }

    public string Message {
        get { return _message; }
    }

    /// <summary>
    /// Validation runs during static initialization, so a bad code or message makes the containing
    /// class fail on first access with a TypeInitializationException.
    /// </summary>
    private SmokeMarker(string code, string message) {
        if (string.IsNullOrWhiteSpace(code)) {
            throw new System.ArgumentException("code");
        }
        if (string.IsNullOrWhiteSpace(message)) {
            throw new System.ArgumentException("message");
        }
        // Codes must be exactly eight characters long; blank codes and messages are rejected
        // before this check.
        if (code.Length != 8) {
            throw new System.ArgumentException("code length != 8");
        }

        _code = code;
        _message = message;
    }

    /// <summary>
    /// Приложение запущено
    /// </summary>
    public static SmokeMarker AppStarted {
        get { return _appStarted; }
    }
    /// <summary>
    /// The backing field follows its property in the text, which works because the getter reads it
    /// only after static initialization has finished.
    /// </summary>
    private static readonly SmokeMarker _appStarted = new SmokeMarker("Nz2isoBr", "app started");

    /// <summary>
    /// Приложение закрыто
    /// </summary>
    public static SmokeMarker AppFinished {
        get { return _appFinished; }
    }
    private static readonly SmokeMarker _appFinished = new SmokeMarker("ArGNz36y", "app finished");

    #region Authorization

    /// <summary>
    /// Группа маркеров авторизации
    /// </summary>
    public static class Authorization
    {
        /// <summary>
        /// Процесс авторизации завершен
        /// </summary>
        public static SmokeMarker AuthorizationEnd {
            get { return _authorizationEnd; }
        }
        /// <summary>
        /// Each nested group has its own static initialization, so its markers are created when
        /// that group is first used, independently of the outer class.
        /// </summary>
        private static readonly SmokeMarker _authorizationEnd = new SmokeMarker("eHJXPe4K", "authorization end");

        /// <summary>
        /// Подключен к демо-серверу
        /// </summary>
        public static SmokeMarker ConnectedToDemo {
            get { return _connectedToDemo; }
        }
        /// <summary>
        /// Shares its message with Configurator.Connected but has a different code, so SmokeTests
        /// logs the two separately.
        /// </summary>
        private static readonly SmokeMarker _connectedToDemo = new SmokeMarker("4Kdka2Zp", "connected to demo server");
    }

    #endregion

    #region Transport

    /// <summary>
    /// Группа маркеров транспорта
    /// </summary>
    public static class Transport
    {
        /// <summary>
        /// Открыли порт (TCP или UDP)
        /// </summary>
        public static SmokeMarker PortOpened {
            get { return _portOpened; }
        }
        /// <summary>
        /// The message text is written to the smoke log as-is, after the code and a colon.
        /// </summary>
        private static readonly SmokeMarker _portOpened = new SmokeMarker("feRPxUMb", "port successfully opened");

        /// <summary>
        /// Конфиг отправлен по запросу
        /// </summary>
        public static SmokeMarker ConfigSent {
            get { return _configSent; }
        }
        private static readonly SmokeMarker _configSent = new SmokeMarker("2BfUFCQK", "CommonConfig sended by request");
    }

    #endregion

    #region Configurator

    /// <summary>
    /// Группа маркеров конфигурации
    /// </summary>
    public static class Configurator
    {
        /// <summary>
        /// Конфиг не нулл
        /// </summary>
        public static SmokeMarker ConfigNotNull { get; } = new SmokeMarker("yUVwCRJF", "recived config not null");

        /// <summary>
        /// Подключен к демо-серверу
        /// </summary>
        public static SmokeMarker Connected { get; } = new SmokeMarker("tafrgkwt", "connected to demo server");
    }

    #endregion

    #region MCMLinkerExtensions

    /// <summary>
    /// Группа маркеров MCMLinkerExtensions
    /// </summary>
    public static class MCMLinkerExtensions
    {
        /// <summary>
        /// Видео загружено
        /// </summary>
        public static SmokeMarker VideoLoaded {
            get { return _videoLoaded; }
        }
        private static readonly SmokeMarker _videoLoaded = new SmokeMarker("hdPz9xSq", "mcm video loaded");
    }

    #endregion

    #region Video

    public static class Video
    {
        /// <summary>
        /// Первый кадр отрисован
        /// </summary>
        public static SmokeMarker FirstFrameRendered {
            get { return _firstFrameRendered; }
        }
        /// <summary>
        /// Like every marker here, it is logged at most once per process once SmokeTests is
        /// enabled.
        /// </summary>
        private static readonly SmokeMarker _firstFrameRendered = new SmokeMarker("Vo8a4UvD", "first frame rendered");
    }

    #endregion
}
