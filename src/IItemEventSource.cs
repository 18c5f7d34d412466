public interface IItemEventSource {
    event IssueCallback ItemAdded;
    event IssueCallback ItemRemoved;
}
