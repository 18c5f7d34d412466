using System;
using System.Collections.Generic;

namespace Gardalor.Archiving
{
    /// <summary>
    /// Conditions on an event type's own fields that an archive events search adds to its filter;
    /// all of them must hold.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class RawQueryOptions
    {
        private readonly List<RawQueryComparison> _comparisons = new List<RawQueryComparison>();

        public List<RawQueryComparison> Comparisons
        {
            get { return _comparisons; }
        }
    }

    /// <summary>
    /// One condition: the field (by its index in the event's saved fields), the comparison and the
    /// values it is compared with.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class RawQueryComparison
    {
        public RawQueryComparison(int fieldIndex, ArchiveDbDataComparisonTypes comparisonType, object values)
        {
            FieldIndex = fieldIndex;
            ComparisonType = comparisonType;
            Values = values;
        }

        public int FieldIndex { get; private set; }

        public ArchiveDbDataComparisonTypes ComparisonType { get; private set; }

        public object Values { get; private set; }
    }

    public static class RawQueryOptionsHelper
    {
        public static void AddComparison(RawQueryOptions options, int fieldIndex, ArchiveDbDataComparisonTypes comparisonType, object values)
        {
            options.Comparisons.Add(new RawQueryComparison(fieldIndex, comparisonType, values));
        }
    }
}
