/// <summary> Центр уведомления об изменениях в списке проблем. </summary>
public interface IIssueNotifier
{
    /// <summary>
    /// Raised when an issue appears in the list, and IssueCleared when it leaves it.
    /// </summary>
    event IssueEventHandler IssueDetected;

    event IssueEventHandler IssueCleared;
}
