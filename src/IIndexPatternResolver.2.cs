/*
 * Shapes are passed by ref, so an implementation may replace the caller's list reference itself.
 */
using Gardalor.Archiving.InteractiveSearch;

public interface IIndexPatternResolver
{
    void ResolvePatterns(System.Collections.Generic.List<IndexatorPattern> patterns, ref System.Collections.Generic.List<Shape> shapes);
}
