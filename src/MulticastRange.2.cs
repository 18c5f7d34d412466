/*
 * Splits a "start-end" text interval into two trimmed address strings.
 */
using System;

public class MulticastRange
{
	public readonly string StartAddress;
	public readonly string EndAddress;
	public const string DefaultRange = "224.2.2.1-224.2.250.250";

	public MulticastRange(string interval)
	{
		string[] list = interval.Split(new[] {'-'});
		// Exactly one '-' is required: empty text gives one part and extra dashes give more, and
		// both cases throw ArgumentException.
		if (list.Length != 2)
		{
			throw new ArgumentException(
				"Интервал для мультикаст группы задан не верно. Не удалось определить конец интервала.");
		}
		this.StartAddress = list[0].Trim();
		this.EndAddress = list[1].Trim();
	}
}
