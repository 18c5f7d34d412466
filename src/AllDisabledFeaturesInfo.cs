/// <summary>
/// Disables every feature. It is used as the fallback when the license settings cannot be read.
/// </summary>
class AllDisabledFeaturesInfo : DisabledFeaturesInfo
{
	public bool IsFeature01Disabled
	{ get { return true; } }

	public bool IsFeature02Disabled
	{ get { return true; } }

	public bool IsFeature03Disabled
	{ get { return true; } }

	public bool IsFeature04Disabled
	{ get { return true; } }

	public bool IsFeature05Disabled
	{ get { return true; } }

	public bool IsFeature06Disabled
	{ get { return true; } }

	public bool IsFeature07Disabled
	{ get { return true; } }

	public bool IsFeature08Disabled
	{ get { return true; } }

	public bool IsFeature09Disabled
	{ get { return true; } }

	public bool IsFeature10Disabled
	{ get { return true; } }

	public bool IsFeature11Disabled
	{ get { return true; } }

	public bool IsFeature12Disabled
	{ get { return true; } }

	public bool IsFeature13Disabled
	{ get { return true; } }
}
