namespace Gardalor {
    using System;

    /// <summary>
    /// Направление оси
    /// </summary>
    [Serializable]
    [Obsolete("Устарело от 12.03.2014", false)]
    [GardalorSerializable]
    public enum JoystickAxisDirection {
        /// <summary>
        /// Положительное
        /// </summary>
        Positive,

        /// <summary>
        /// Отрицательное
        /// </summary>
        Negative,
    }

    /// <summary>
    /// Ось джойстика
    /// </summary>
    [Serializable]
    [Obsolete("Устарело от 12.03.2014", false)]
    [GardalorSerializable]
    public enum JoystickAxises {
        /// <summary>
        /// X
        /// </summary>
        X,

        /// <summary>
        /// Y
        /// </summary>
        Y,

        /// <summary>
        /// Z
        /// </summary>
        Z,

        /// <summary>
        /// Rx
        /// </summary>
        RX,

        /// <summary>
        /// Ry
        /// </summary>
        RY,

        /// <summary>
        /// Rz
        /// </summary>
        RZ,
    }
}
