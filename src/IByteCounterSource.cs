/// <summary>
/// Hands out an IByteTotals object carrying inbound and outbound byte counts.
/// </summary>
public interface IByteCounterSource
{
    IByteTotals GetByteTotals();
}
