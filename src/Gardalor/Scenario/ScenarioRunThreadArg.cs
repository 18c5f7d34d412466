/*
 * Groups an event id, the scenario actions to run and the triggering event into one object whose
 * fields are set only by the constructor.
 */
using System;
using System.Collections.Generic;

using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Scenario
{
	internal class ScenarioRunThreadArg
	{
		public readonly Guid EventId;

		public readonly List<ScenarioAction> RunList;

		public readonly CoreEvent Event;

		public ScenarioRunThreadArg(Guid eventId, List<ScenarioAction> runList, CoreEvent coreEvent)
		{
			EventId = eventId;
			RunList = runList;
			Event = coreEvent;
		}
	}
}
