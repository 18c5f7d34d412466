/// <summary>
/// Reports every feature as enabled. It is the opposite of AllDisabledFeaturesInfo.
/// </summary>
class NoDisabledFeaturesInfo : DisabledFeaturesInfo
{
	public bool IsFeature01Disabled
	{ get { return false; } }

	public bool IsFeature02Disabled
	{ get { return false; } }

	public bool IsFeature03Disabled
	{ get { return false; } }

	public bool IsFeature04Disabled
	{ get { return false; } }

	public bool IsFeature05Disabled
	{ get { return false; } }

	public bool IsFeature06Disabled
	{ get { return false; } }

	public bool IsFeature07Disabled
	{ get { return false; } }

	public bool IsFeature08Disabled
	{ get { return false; } }

	public bool IsFeature09Disabled
	{ get { return false; } }

	public bool IsFeature10Disabled
	{ get { return false; } }

	public bool IsFeature11Disabled
	{ get { return false; } }

	public bool IsFeature12Disabled
	{ get { return false; } }

	public bool IsFeature13Disabled
	{ get { return false; } }
}
