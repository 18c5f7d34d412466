/*
 * Static lookups of a plan in a list by its id or its image id.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Gardalor.Config
{
    public class PlansCommonProcessor
    {
        public static int GetPlansIndexById(Guid planId, List<Plan> plans)
        {
            // Returns the index of the first match, or -1 when none matches.
            return plans.FindIndex(p => p.Id == planId);
        }

        public static Plan GetPlanById(Guid planId, IList<Plan> plans)
        {
            // Returns the first matching plan, or null when none matches.
            return plans.FirstOrDefault(p => p.Id == planId);
        }

        public static int GetPlansIndexByImageId(Guid imageId, List<Plan> plans)
        {
            return plans.FindIndex(p => p.ImageId == imageId);
        }
    }
}
