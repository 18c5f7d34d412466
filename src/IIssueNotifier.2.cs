/*
 * Publishes two IssueHandler events: one for state changes and one for errors.
 */
#region


#endregion

public interface IIssueNotifier
{
    event IssueHandler StateChanged;
    event IssueHandler ErrorRaised;
}
