namespace Gardalor
{
    /// <summary>
    /// Gives the set of features that the licence or the edition turns off.
    /// </summary>
    public interface IDisabledFeaturesSource : IService
    {
        DisabledFeatures2 DisabledFeaturesInfo { get; }
    }
}
