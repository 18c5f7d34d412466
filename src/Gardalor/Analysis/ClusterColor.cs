using System;

namespace Gardalor.Analysis
{
    /// <summary>
    /// Each colour takes its own bit, so a cluster can carry several colours at once; None (zero)
    /// means no colour is set.
    /// </summary>
    [Flags]
    public enum ClusterColor
    {
        None = 0,
        /// <summary>
        /// Цвет Красный
        /// </summary>
        IsRed = 1,
        /// <summary>
        /// Цвет Коричневый
        /// </summary>
        IsBrown = 1 << 1,
        /// <summary>
        /// Цвет Желтый
        /// </summary>
        IsYellow = 1 << 2,

        /// <summary>
        /// Цвет Зеленый
        /// </summary>
        IsGreen = 1 << 3,
        /// <summary>
        /// Цвет Голубой
        /// </summary>
        IsBlue = 1 << 4,
        /// <summary>
        /// Цвет Фиолетовый
        /// </summary>
        IsViolet = 1 << 5,
    }

    /// <summary>
    /// Black is zero, so it cannot be tested with HasFlag and is only what remains when no other
    /// bit is set.
    /// </summary>
    [Flags]
    public enum ColorCategory
    {
        /// <summary>
        /// Achromatic shades take bits 0 to 2 and chromatic hues take bits 3 to 8, so the bit order
        /// differs from ClusterColor and values cannot be cast between the two enums.
        /// </summary>
        IsBlack = 0,

        /// <summary>
        /// Ахроматические цвета - светло-серый
        /// </summary>
        IsLightGrey = 1,
        /// <summary>
        /// Ахроматические цвета - серый
        /// </summary>
        IsGrey = 1 << 1,
        /// <summary>
        /// Ахроматические цвета - белый
        /// </summary>
        IsWhite = 1 << 2,

        /// <summary>
        /// Хроматические цвета - голубой
        /// </summary>
        IsBlue = 1 << 3,
        /// <summary>
        /// Хроматические цвета - зеленый
        /// </summary>
        IsGreen = 1 << 4,
        /// <summary>
        /// Хроматические цвета - желтый
        /// </summary>
        IsYellow = 1 << 5,
        /// <summary>
        /// Хроматические цвета - красный
        /// </summary>
        IsRed = 1 << 6,
        /// <summary>
        /// Хроматические цвета - фиолетовый
        /// </summary>
        IsViolet = 1 << 7,
        /// <summary>
        /// Хроматические цвета - коричневый
        /// </summary>
        IsBrown = 1 << 8,
    }
}
