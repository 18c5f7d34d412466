/*
 * Mutable value type grouping class options, flags, confidence, weight, integer-keyed labels and
 * lists of face regions that appeared or disappeared.
 */
namespace Gardalor
{
    public struct ClassificationState
    {
        public Gardalor.Analysis.PossibleClasses Classes;
        public bool IsEnabled;
        public bool IsSelected;
        public double Confidence;
        /// <summary>
        /// Copying the struct copies this reference, so all copies share one dictionary; the same
        /// holds for both lists.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, string> Labels;
        public System.Collections.Generic.List<FaceRegionInfo> Appeared;
        public System.Collections.Generic.List<FaceRegionInfo> Disappeared;
        public double Weight;
    }
}
