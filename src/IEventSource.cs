/// <summary>
/// Exposes events raised when a connection opens and when it closes.
/// </summary>
public interface IEventSource
{
	event IssueHandler ConnectionOpened;

	event IssueHandler ConnectionClosed;
}
