/// <summary>
/// Implements DisabledFeaturesInfo with every flag returning true, so each feature reads as
/// disabled. DisabledFeaturesProvider returns an instance of it when reading this server's licence
/// parameters from the single-server config throws.
/// </summary>
class AllDisabledFeaturesInfo : DisabledFeaturesInfo
{
	public bool IsFeature1Disabled
	{ get { return true; } }

	public bool IsFeature2Disabled
	{ get { return true; } }

	public bool IsFeature3Disabled
	{ get { return true; } }

	public bool IsFeature4Disabled
	{ get { return true; } }

	public bool IsFeature5Disabled
	{ get { return true; } }

	public bool IsFeature6Disabled
	{ get { return true; } }

	public bool IsJuniorAdminDisabled
	{ get { return true; } }

	public bool IsFeature7Disabled
	{ get { return true; } }

	public bool IsUserBlockingDisabled
	{ get { return true; } }

	public bool IsConfigurableAccessToPlansDisabled
	{ get { return true; } }

	public bool IsConfigurableAccessToAnaliticsDisabled
	{ get { return true; } }

	public bool IsFeature8Disabled
	{ get { return true; } }

	public bool IsFeature9Disabled
	{ get { return true; } }
}
