/*
 * Groups an event id, a list of system actions and a core event into one object. The fields are
 * read-only but the list itself can still be changed.
 */
using System;
using System.Collections.Generic;
using Gardalor.Action_;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Scenario
{
	internal class SystemActionRunThreadArg
	{
		public readonly Guid EventId;
		public readonly List<SystemInternalAction> RunList;
		public readonly CoreEvent Event;

		public SystemActionRunThreadArg(Guid eventId, List<SystemInternalAction> runList, CoreEvent coreEvent)
		{
			EventId = eventId;
			RunList = runList;
			Event = coreEvent;
		}
	}
}
