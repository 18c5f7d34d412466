/// <summary>
/// A policy exposing a single value, the number of retries.
/// </summary>
public interface IRetryPolicy
{
    int RetryCount { get; }
}
