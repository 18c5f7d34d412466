/*
 * A serializable user scenario: an id, a name, a list of actions and a confirmation flag.
 */
using System;
using System.Collections.Generic;

namespace Gardalor.Scenario
{
	[Serializable]
	[GardalorSerializable]
	public class UserScenario
	{
		public Guid Id;

		public string Name;

		public List<ScenarioAction> ScenarioActions;

		public bool NeedConfirmation;
	}
}
