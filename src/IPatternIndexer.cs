using Gardalor;
/// <summary>
/// Предоставляет дополнительное API для работы с шаблонами.
/// </summary>
public interface IPatternIndexer {
    /// <summary>
    /// The objects list is passed by ref, so the implementation may replace it.
    /// </summary>
    void FindMatches(System.Collections.Generic.List<Gardalor.Archiving.InteractiveSearch.IndexatorPattern> patterns, ref System.Collections.Generic.List<IDetectedObject> objects);
}
