/*
 * Works out which comparison operators a scenario condition may apply to an event field, from that
 * field's description. Fields limited to exact equality get only Equal. String types also get
 * Like. String, bool, enum and Guid fields stop at Equal and NotEqual. Every other type also gets
 * the four ordering comparisons.
 */
using System.Collections.Generic;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Scenario
{
	public class ScenarioConditionComparisonProvider
	{
		public List<ScenarioConditionComparison> GetAvailableComparisonsForCondition(EventFieldDescription eventFieldDescription)
		{
			if (eventFieldDescription.OnlyExactEqualityComparer)
			{
				return new List<ScenarioConditionComparison> {ScenarioConditionComparison.Equal};
			}
			var getComparisonVariants = new List<ScenarioConditionComparison>
				{
					ScenarioConditionComparison.Equal,
					ScenarioConditionComparison.NotEqual
				};
			var isString = eventFieldDescription.Type == ArchiveDbDataType.String ||
						   eventFieldDescription.Type == ArchiveDbDataType.VarChar64;
			if (isString)
			{
				getComparisonVariants.Add(ScenarioConditionComparison.Like);
			}
			var isEnum = eventFieldDescription.EnumDescription != null;
			var isBool = eventFieldDescription.Type == ArchiveDbDataType.Bool;
			var isGuid = eventFieldDescription.Type == ArchiveDbDataType.Guid;
			// An enum is detected by a non-null EnumDescription rather than by Type, so a field
			// with an enum description gets no ordering comparisons whatever its stored type.
			if (isString || isBool || isEnum || isGuid)
				return getComparisonVariants;
			getComparisonVariants.AddRange(new []
												{
													ScenarioConditionComparison.Bigger,
													ScenarioConditionComparison.BiggerOrEqual,
													ScenarioConditionComparison.Smaller,
													ScenarioConditionComparison.SmallerOrEqual
												});

			return getComparisonVariants;
		}

		public bool IsComparisonAvailable(ScenarioConditionComparison conditionComparison, EventFieldDescription eventFieldDescription)
		{
			// Example: a numeric field with no enum description yields six options (Equal,
			// NotEqual, Bigger, BiggerOrEqual, Smaller, SmallerOrEqual), so asking for Like
			// returns false.
			return GetAvailableComparisonsForCondition(eventFieldDescription).Contains(conditionComparison);
		}
	}
}
