/// <summary>
/// Service reporting which features are disabled.
/// </summary>
public interface IFeatureStatusService : Gardalor.IService
{
	DisabledFeatures2 GetDisabledFeaturesInfo();
}
