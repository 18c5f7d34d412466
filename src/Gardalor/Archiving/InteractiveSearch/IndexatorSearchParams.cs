/*
 * Holds the settings of an indexator search: pattern lists, object class and subclass filters, a
 * match condition and a threshold. Pattern indexes are built either from ObjectPatterns through
 * ConstructPatternIndexes, or from the inter-camera patterns through an IMotionIndexSearcher in
 * ConstructAverageIndexes, and FormatId is taken from those indexes.
 * GetSimilarCountToAcceptForIndexator, GetDesiredClasses and GetDesiredSubClasses then read the
 * built indexes. Built indexes, FormatId and Threshold are not serialized, so after
 * deserialization they are at their defaults until built or set again; the deserialization hook
 * restores only the class lists.
 */
using System;
using System.Collections.Generic;
using Gardalor.Analysis;

namespace Gardalor.Archiving.InteractiveSearch
{
    [Serializable]
    [GardalorSerializable]
    public class IndexatorSearchParams
    {
        private readonly List<IndexatorPattern> _objectPatterns;
        private readonly List<IndexatorPattern> _objectPatternsInterCameraSearch;
        private readonly List<IndexatorPattern> _objectPatternsInterCameraSearchOfLastSearch;

        private List<PossibleClasses> _typeOfObjects;
        private List<int> _subTypeOfObjects;
        /// <summary>
        /// Guid.Empty until a construct method finds an index; set from the built indexes.
        /// </summary>
        [NonSerialized] private Guid _formatId = Guid.Empty;

        public SearchPatternCondition SearchCondition;
        public bool IsInterCameraSearch;
        [NonSerialized] private List<MotionObjectIndex> _deserializedPatternIndexes;
        [NonSerialized] public double Threshold;

        #region constructors

        public IndexatorSearchParams()
        {
            _objectPatterns = new List<IndexatorPattern>();
            _objectPatternsInterCameraSearch = new List<IndexatorPattern>();
            _objectPatternsInterCameraSearchOfLastSearch = new List<IndexatorPattern>();
            _typeOfObjects = new List<PossibleClasses>();
            _subTypeOfObjects = new List<int>();
        }

        public IndexatorSearchParams(MotionObjectIndex index, double threshold) 
            : this()
        {
            // Starts with just the given index already built; the pattern lists stay empty and
            // FormatId stays Empty.
            _deserializedPatternIndexes = new List<MotionObjectIndex> {index};
            Threshold = threshold;
        }

        /// <summary>
        /// Every list is copied into a new list holding the same elements; the class lists are not
        /// null-guarded, unlike the pattern lists.
        /// </summary>
        public IndexatorSearchParams(IndexatorSearchParams par)
        {
            SearchCondition = par.SearchCondition;
            IsInterCameraSearch = par.IsInterCameraSearch;
            _objectPatterns = par._objectPatterns != null
                ? new List<IndexatorPattern>(par._objectPatterns)
                : new List<IndexatorPattern>();
            _objectPatternsInterCameraSearch = par._objectPatternsInterCameraSearch != null
                ? new List<IndexatorPattern>(par._objectPatternsInterCameraSearch)
                : new List<IndexatorPattern>();
            _objectPatternsInterCameraSearchOfLastSearch = par._objectPatternsInterCameraSearchOfLastSearch != null
                ? new List<IndexatorPattern>(par._objectPatternsInterCameraSearchOfLastSearch)
                : new List<IndexatorPattern>();

            _typeOfObjects = new List<PossibleClasses>(par.TypeOfObjects);
            _subTypeOfObjects = new List<int>(par.SubTypeOfObjects);
            // A null list of built indexes stays null in the copy.
            _deserializedPatternIndexes = par.DeserializedPatternIndexes == null
                ? null
                : new List<MotionObjectIndex>(par._deserializedPatternIndexes);
            _formatId = par._formatId;
            Threshold = par.Threshold;
        }

        #endregion

        #region props

        public Guid FormatId
        {
            get { return _formatId; }
        }

        public List<IndexatorPattern> ObjectPatterns
        {
            get { return _objectPatterns; }
        }

        public List<IndexatorPattern> ObjectPatternsInterCameraSearch
        {
            get { return _objectPatternsInterCameraSearch; }
        }

        public List<IndexatorPattern> ObjectPatternsInterCameraSearchOfLastSearch
        {
            get { return _objectPatternsInterCameraSearchOfLastSearch; }
        }

        public List<PossibleClasses> TypeOfObjects
        {
            get { return _typeOfObjects; }
        }

        public List<int> SubTypeOfObjects
        {
            get { return _subTypeOfObjects; }
        }

        public List<MotionObjectIndex> DeserializedPatternIndexes
        {
            get { return _deserializedPatternIndexes; }
        }

        #endregion

        /// <summary>
        /// Returns how many built indexes a candidate must match. With none built, it returns 1 if
        /// a class filter is set and 0 if not. With 5 indexes, SimilarToMost or SimilarToGroup
        /// gives 5/2+1 = 3, and 4 indexes also give 3; an unknown condition throws.
        /// </summary>
        public int GetSimilarCountToAcceptForIndexator()
        {
            if (_deserializedPatternIndexes == null || _deserializedPatternIndexes.Count == 0)
                return _typeOfObjects.Count != 0 ? 1 : 0;

            switch (SearchCondition)
            {
                case SearchPatternCondition.SmiliarToAll:
                    return _deserializedPatternIndexes.Count;
                case SearchPatternCondition.SimiliarToAny:
                    return 1;
                case SearchPatternCondition.SimilarToMost:
                case SearchPatternCondition.SimilarToGroup:
                    return _deserializedPatternIndexes.Count/2 + 1;
                default:
                    throw new Exception("Invalid comparison parameters");
            }
        }

        /// <summary>
        /// True when no patterns narrow the search: a single-camera search with no ObjectPatterns,
        /// or an inter-camera search with both of those pattern lists empty.
        /// </summary>
        public bool IsNeedAllObjects()
        {
            if (!IsInterCameraSearch && ObjectPatterns.Count == 0)
                return true;
            return IsInterCameraSearch && ObjectPatterns.Count == 0 &&
                    ObjectPatternsInterCameraSearch.Count == 0;
        }

        public void ConstructAverageIndexes(IMotionIndexSearcher averageIndexBuilder)
        {
            if (averageIndexBuilder == null)
                throw new ArgumentNullException("averageIndexBuilder");
            // The searcher receives the list by ref and may replace it; FormatId is updated only
            // when the result is non-empty, otherwise the previous value remains.
            averageIndexBuilder.SearchMotionIndex(ObjectPatternsInterCameraSearch, ref _deserializedPatternIndexes);
            if (_deserializedPatternIndexes != null && _deserializedPatternIndexes.Count > 0)
                _formatId = _deserializedPatternIndexes[0].FormatId;
        }

        public void ConstructPatternIndexes()
        {
            // Replaces any earlier list; patterns whose deserialized index is null are skipped,
            // and FormatId ends as the format of the last index added.
            _deserializedPatternIndexes = new List<MotionObjectIndex>(ObjectPatterns.Count);
            foreach (IndexatorPattern index in ObjectPatterns)
            {
                MotionObjectIndex deserIndex = index.GetDeserializedIndex();
                if (deserIndex != null)
                {
                    _formatId = deserIndex.FormatId;
                    _deserializedPatternIndexes.Add(deserIndex);
                }
            }
        }

        /// <summary>
        /// List should not be changed
        /// </summary>
        public List<PossibleClasses> GetDesiredClasses()
        {
            // A single class filter is returned as the same list instance; otherwise the distinct
            // classes of the built indexes are returned in first-seen order, and the indexes must
            // already be built, since iterating a null list throws.
            if (_typeOfObjects != null && _typeOfObjects.Count == 1)
                return _typeOfObjects;
            
            var desiredClasses = new List<PossibleClasses>();
            foreach (MotionObjectIndex index in _deserializedPatternIndexes)
            {
                PossibleClasses objectClass = index.GetObjectClass();
                if (!desiredClasses.Contains(objectClass))
                    desiredClasses.Add(objectClass);
            }
            return desiredClasses;
        }

        /// <summary>
        /// List should not be changed
        /// </summary>
        public List<int> GetDesiredSubClasses()
        {
            // Any subclass filter is returned directly; otherwise the built indexes' distinct
            // subclasses are collected, and if 0 is among them or none exist only {0} is returned,
            // e.g. {2, 0, 5} gives {0}.
            if (_subTypeOfObjects != null && _subTypeOfObjects.Count >= 1)
                return _subTypeOfObjects;
            
            var desiredSubClasses = new List<int>();
            foreach (MotionObjectIndex index in _deserializedPatternIndexes)
            {
                int objectClass = index.GetObjectSubClass();
                if (!desiredSubClasses.Contains(objectClass))
                    desiredSubClasses.Add(objectClass);
            }
            if (desiredSubClasses.Contains(0) || desiredSubClasses.Count == 0)
                return new List<int> { 0 };
            return desiredSubClasses;
        }

        /// <summary>
        /// Supplies empty class lists when the serialized data lacked them.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        internal void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
        {
            if (_typeOfObjects == null)
                _typeOfObjects = new List<PossibleClasses>();
            if (_subTypeOfObjects == null)
                _subTypeOfObjects = new List<int>();
        }
    }
}
