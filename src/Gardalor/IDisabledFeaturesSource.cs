namespace Gardalor
{
    /// <summary>
    /// Gives the set of features that the licence or the edition turns off.
    /// </summary>
    public interface IDisabledFeaturesSource
    {
        DisabledFeatures2 DisabledFeaturesInfo { get; }
    }
}
