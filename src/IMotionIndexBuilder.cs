public interface IMotionIndexBuilder
{
    /// <summary>
    /// indexes is passed by ref, so an implementation may replace the list instance. Callers must use
    /// the variable after the call rather than a reference they held earlier.
    /// </summary>
    void BuildMotionIndex(System.Collections.Generic.List<Gardalor.Archiving.InteractiveSearch.IndexatorPattern> patterns, ref System.Collections.Generic.List<Gardalor.Analysis.MotionObjectIndex> indexes);
    
}
