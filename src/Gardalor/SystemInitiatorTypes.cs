namespace Gardalor {
    /// <summary>
    /// Empty is 0, so an unset initiator reads as Empty.
    /// </summary>
    public enum SystemInitiatorTypes {
        /// <summary>
        /// Не указано
        /// </summary>
        Empty,

        /// <summary>
        /// Процесс архивирования
        /// </summary>
        Archiving,

        /// <summary>
        /// Сервер
        /// </summary>
        Server
    }
}
