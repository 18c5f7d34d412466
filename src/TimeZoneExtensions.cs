using System;

public static class TimeZoneExtensions
{
	/// <summary>
	/// Uses the current offset, DST included; for example 5:30 gives "UTC+5:30" and -3 gives
	/// "UTC-3:00".
	/// </summary>
	public static string ToUtcOffsetString(this TimeZoneInfo timeZone)
	{
		var offsetFromUtc = timeZone.GetUtcOffset(DateTime.UtcNow);
		return string.Format("UTC{0:+0;-#}:{1:00}", offsetFromUtc.Hours, Math.Abs(offsetFromUtc.Minutes));
	}
}
