using System;
using System.Collections.Generic;
using System.Linq;

namespace Gardalor.Config
{
    /// <summary>
    /// The grid layouts that a user group may be allowed.
    /// </summary>
    public static class GridTypesHelper
    {
        /// <summary>
        /// Every known grid type (GridTypeUnknown aside) in order of value; a new list on each call.
        /// </summary>
        public static List<GridTypes> SortedGridTypes
        {
            get
            {
                return Enum.GetValues(typeof(GridTypes)).Cast<GridTypes>()
                           .Where(t => t != GridTypes.GridTypeUnknown)
                           .Distinct()
                           .OrderBy(t => (int)t)
                           .ToList();
            }
        }

        /// <summary>
        /// The grid type for a cells string as the type's name puts it ("16", "3x2", "2x4"); GridTypeUnknown for any
        /// other string.
        /// </summary>
        public static GridTypes GetGridTypeFromString(string cells)
        {
            GridTypes result;
            if (!string.IsNullOrEmpty(cells) &&
                Enum.TryParse("GridType" + cells.Trim(), true, out result) &&
                Enum.IsDefined(typeof(GridTypes), result))
            {
                return result;
            }
            return GridTypes.GridTypeUnknown;
        }
    }
}
