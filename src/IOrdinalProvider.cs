public interface IOrdinalProvider
{
    /// <summary>
    /// Orders implementations against each other; compare by this value.
    /// </summary>
    int Priority { get; }
}
