public interface IMotionIndexer {
    /// <summary>
    /// indexes is passed by ref, so the implementation may replace the list. Reread the caller's
    /// variable after the call instead of keeping an earlier reference to the list.
    /// </summary>
    void BuildMotionIndex(System.Collections.Generic.List<Gardalor.Archiving.InteractiveSearch.IndexatorPattern> patterns, ref System.Collections.Generic.List<Gardalor.Analysis.MotionObjectIndex> indexes);
}
