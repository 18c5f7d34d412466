namespace Gardalor.Analysis {
    /// <summary>
    /// Состояние архива очереди при ее восстановлении
    /// </summary>
    public enum ChangeArchiveQueueState {
        /// <summary>
        /// Не нужно ничего менять
        /// </summary>
        NoNeedToChange,

        /// <summary>
        /// Нужно вернуться к записи в основной архив
        /// </summary>
        NeedChangeToMain,

        /// <summary>
        /// Нужно вернуться к записи в запасной архив
        /// </summary>
        NeedChangeToAlternative,
    }
}
