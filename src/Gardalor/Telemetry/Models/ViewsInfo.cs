/*
 * Counts views and view switchers, and groups views by grid type into GridInfo entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Config;

namespace Gardalor.Telemetry.Models
{
    [Serializable]
    [GardalorSerializable]
    internal class ViewsInfo
    {
        public int ViewsCount { get; }
        public int ViewsSwitchersCount { get; }
        public List<GridInfo> Grids { get; private set; }

        public ViewsInfo(List<SecMap> views, int viewsSwitcherCount)
        {
            ViewsCount = views.Count;
            ViewsSwitchersCount = viewsSwitcherCount;
            FillGridsInfo(views);
        }

        /// <summary>
        /// Tallies views per grid type; for example, views with grid types A, A and B give the
        /// entries (A, 2) and (B, 1). An empty list gives an empty Grids list.
        /// </summary>
        private void FillGridsInfo(List<SecMap> views)
        {
            var gridsHash = new Dictionary<GridTypes, int>();

            foreach (var view in views)
            {
                if (!gridsHash.ContainsKey(view.GridType))
                {
                    gridsHash.Add(view.GridType, 0);
                }
                gridsHash[view.GridType]++;
            }

            // No sorting is applied; the entries come out in the dictionary's enumeration order.
            Grids = gridsHash.Select(pair => new GridInfo(pair.Key, pair.Value)).ToList();
        }
    }
}
