namespace Gardalor.Analysis
{
    /// <summary>
    /// Human, Car and Head are numbered 0 to 2, and COUNT equals 3.
    /// </summary>
    public enum PossibleClasses
    {
        /// <summary>
        /// Set to -1 so it lies outside the range 0 to COUNT-1.
        /// </summary>
        NoClass = -1,
        Human = 0,
        Car = 1,
        Head = 2,
        COUNT = 3
    }
}
