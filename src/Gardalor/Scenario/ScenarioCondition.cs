/*
 * One comparison of a field, chosen by order number, against a value.
 */
namespace Gardalor.Scenario
{
	using System;

	[Serializable]
	[GardalorSerializable]
	public class ScenarioCondition
	{
		public int FieldOrderNum = -1;

		public ScenarioConditionComparison Comparison = ScenarioConditionComparison.Equal;

		public object Value;

		/// <summary>
		/// For example, FieldOrderNum 2 with a null Value is not configured.
		/// </summary>
		public bool IsConfigured => FieldOrderNum != -1 && Value != null;
	}
}
