/// <summary>
/// Raises IssueHandler events when an issue is detected and when it is cleared.
/// </summary>
public interface IIssueNotifier {
	event IssueHandler IssueDetected;
	event IssueHandler IssueCleared;
}
