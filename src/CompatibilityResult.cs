/// <summary>
/// Contains result info.
/// </summary>
public class CompatibilityResult
{
	private bool _isSameVersion;
	private string _warning;

	public CompatibilityResult(bool isSameVersion, string warning)
	{
		// IsCompatible holds the product-name match only; the protocol version check is reflected
		// only in Warning.
		IsCompatible = isSameVersion;
		Warning = warning;
	}

	/// <summary>
	/// Is client and server have same version.
	/// </summary>
	public bool IsCompatible {
		get { return _isSameVersion; }
		private set { _isSameVersion = value; }
	}

	/// <summary>
	/// Version difference info.
	/// </summary>
	public string Warning {
		get { return _warning; }
		private set { _warning = value; }
	}
}
