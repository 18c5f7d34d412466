using System;

public class MulticastInterval
{
	/// <summary>
	/// Follows the stepping rule, staying within octets 1–250.
	/// </summary>
	public const string DefaultRange = "224.2.2.1-224.2.250.250";

	public readonly string StartAddress;
	public readonly string EndAddress;

	public MulticastInterval(string interval)
	{
		// A string with no dash, or with more than one, is rejected.
		var parts = interval.Split(new[] { '-' });
		if (parts.Length != 2)
		{
			throw new ArgumentException("The interval for the multicast group is not true." +
				"Could not determine the end of the interval.");
		}

		StartAddress = parts[0].Trim();
		EndAddress = parts[1].Trim();
	}
}
