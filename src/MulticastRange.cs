/*
 * Splits a "start-end" interval into two trimmed address strings. Anything other than exactly one
 * hyphen throws, and the two addresses themselves are not checked.
 */
using System;

public class MulticastRange
{
	public const string DefaultInterval = "224.2.2.1-224.2.250.250";

	public readonly string StartAddress;
	public readonly string EndAddress;

	public MulticastRange(string interval)
	{
		var bounds = interval.Split('-');
		if (bounds.Length != 2)
			throw new ArgumentException("Интервал для мультикаст группы задан не верно. Не удалось определить конец интервала.");

		StartAddress = bounds[0].Trim();
		EndAddress = bounds[1].Trim();
	}
}
