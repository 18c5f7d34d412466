namespace Gardalor {
    using System;

    /// <summary>
    /// Точка обзора
    /// </summary>
    [Serializable]
    [Obsolete("Устарело от 12.03.2014", false)]
    [GardalorSerializable]
    public enum PointOfView {
        /// <summary>
        /// Слева
        /// </summary>
        Left,

        /// <summary>
        /// Сверху
        /// </summary>
        Top,

        /// <summary>
        /// Справа
        /// </summary>
        Right,

        /// <summary>
        /// Снизу
        /// </summary>
        Bottom,
    }
}
