public interface ITimestampedItem {
    System.Boolean IsExpired { get; }
    System.DateTime ExpiresAt { get; }
}
