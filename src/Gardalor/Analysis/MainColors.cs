namespace Gardalor.Analysis
{
    /// <summary>
    /// Members take implicit values from 0 in declared order, so Black is 0, Fuchsia is 15 and
    /// COUNT is 16.
    /// </summary>
    public enum MainColors
    {
        Black,
        White,
        Green,
        Red,
        Blue,
        Yellow,
        LightBlue,
        Orange,
        DarkGrey,
        DarkGreen,
        Brown,
        Purple,
        DarkRed,
        Cyan,
        LightGrey,
        Fuchsia,
        /// <summary>
        /// Stays last so its value equals the number of colours before it.
        /// </summary>
        COUNT
    }
}
