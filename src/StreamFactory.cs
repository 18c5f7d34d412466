using System;
using System.Collections.Generic;
using Gardalor.Archiving;
using Gardalor.ClientServer;
using Gardalor.Config;

// ReSharper disable once CheckNamespace
// ReSharper disable once InconsistentNaming
// ReSharper disable once InconsistentNaming
public interface StreamFactory
{
	void Initialize(List<Plan> planList);

	/// <summary>
	/// Takes channel/time pairs and returns a SortedList keyed and ordered by channel Guid.
	/// </summary>
	SortedList<Guid, DateTime> CalculateExpirations(List<Tuple<Guid, DateTime>> channelsWithDateTime);

	SortedList<Guid, TimeSpan> CalculateRemaining(Guid planId, DateTime dateTime);
}
