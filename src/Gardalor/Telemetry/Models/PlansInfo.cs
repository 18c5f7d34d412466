/*
 * Sums the sensor, camera, link and relay counts from a list of plans, and stores a plan count
 * derived from the list size.
 */
using System;
using System.Collections.Generic;
using Gardalor.Config;

namespace Gardalor.Telemetry.Models
{
    [Serializable]
    [GardalorSerializable]
    internal class PlansInfo
    {
        public int PlansCount { get; }
        /// <summary>
        /// These counters have private setters and start at 0, so only the accumulation loop in
        /// this class writes them.
        /// </summary>
        public int SensorsCount { get; private set; }
        public int CamerasCount { get; private set; }
        public int LinksCount { get; private set; }
        public int RelaysCount { get; private set; }

        public PlansInfo(List<Plan> plans)
        {
            PlansCount = plans.Count - 1;
            FillPlanFeaturesUsageStatistics(plans);
        }

        /// <summary>
        /// Adds the figures from every plan in the list; for example, two plans with 3 and 2
        /// sensors give SensorsCount 5. A null Sensors or Relays collection on any plan throws.
        /// </summary>
        private void FillPlanFeaturesUsageStatistics(List<Plan> plans)
        {
            foreach (var plan in plans)
            {
                SensorsCount += plan.Sensors.Count;
                CamerasCount += plan.CamerasCount;
                LinksCount += plan.CoordLinksCount;
                RelaysCount += plan.Relays.Count;
            }
        }
    }
}
