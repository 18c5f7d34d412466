/// <summary>
/// Implements DisabledFeaturesInfo with every flag returning false, so each feature, including
/// junior admins, user blocking and configurable access to plans and analytics, reads as enabled.
/// It is the counterpart of AllDisabledFeaturesInfo.
/// </summary>
class NoDisabledFeaturesInfo : DisabledFeaturesInfo
{
	public bool IsFeature1Disabled
	{ get { return false; } }

	public bool IsFeature2Disabled
	{ get { return false; } }

	public bool IsFeature3Disabled
	{ get { return false; } }

	public bool IsFeature4Disabled
	{ get { return false; } }

	public bool IsFeature5Disabled
	{ get { return false; } }

	public bool IsFeature6Disabled
	{ get { return false; } }

	public bool IsJuniorAdminDisabled
	{ get { return false; } }

	public bool IsFeature7Disabled
	{ get { return false; } }

	public bool IsUserBlockingDisabled
	{ get { return false; } }

	public bool IsConfigurableAccessToPlansDisabled
	{ get { return false; } }

	public bool IsConfigurableAccessToAnaliticsDisabled
	{ get { return false; } }

	public bool IsFeature8Disabled
	{ get { return false; } }

	public bool IsFeature9Disabled
	{ get { return false; } }
}
