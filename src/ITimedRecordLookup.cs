/*
 * Declares try-pattern lookups of a channel's timed record: one without a time, one at a given
 * time that also reports the matched time, and one searched from a start time.
 */
using Gardalor;

// ReSharper disable once CheckNamespace
// ReSharper disable once InconsistentNaming
public interface ITimedRecordLookup : IService
{
	bool TryGetRecord(System.Guid channelId, out TimedRecord result);

	bool TryGetRecordAt(System.Guid channelId, System.DateTime dateTime,
		out TimedRecord result, out System.DateTime resultDateTime);

	bool TryFindRecord(System.Guid channelId, System.DateTime startDateTime,
		out TimedRecord result);
}
