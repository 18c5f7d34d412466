/*
 * Streams plate events for one channel and time range out of an event archive, page by page,
 * converting each to an AutoVPRSExportResult and handing it to a callback. Run moves a time cursor
 * and a skip count so that events sharing a page boundary time are neither repeated nor lost.
 * LoadPage runs the query and reads event fields by reflection. Callers pause and cancel through
 * the two predicates, and the completion action runs however Run ends.
 */
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Gardalor.Analysis.AutoVPRSCommon;
using Gardalor;

public class SpecialEventExporter
{
	/// <summary>
	/// Filters every archive query and keys the field-description lookup.
	/// </summary>
	public static readonly Guid PlateEventTypeId = new Guid("C9D6D086-C965-4CF8-AEF6-85B3894E3A4A");
	private readonly IArchiveEventsReader archiveReader;
	private readonly Guid channelId;
	private readonly DateTime startTime;
	private readonly DateTime endTime;
	private readonly int pageSize;
	private readonly Action< AutoVPRSExportResult> onResult;
	private readonly Func<bool> isPaused;
	private readonly Func<bool> isCancelled;

	private readonly Action onCompleted;
	public SpecialEventExporter(IArchiveEventsReader reader, Guid channel, DateTime from, DateTime to, int count, Action<AutoVPRSExportResult> resultHandler, Func<bool> pausedCheck, Func<bool> cancelledCheck, Action completedHandler = null)
	{
		archiveReader = reader;
		channelId = channel;
		startTime = from;
		endTime = to;
		pageSize = count;
		onResult = resultHandler;
		isPaused = pausedCheck;
		isCancelled = cancelledCheck;
		onCompleted = completedHandler;
	}
	public void Run()
   {
		try
		{
			// Each query starts at cursorTime and skips skipCount events; both begin at the range
			// start and zero.
			DateTime cursorTime = this.startTime;
			int skipCount = 0;
			do
			{
				List<AutoVPRSExportResult> results = LoadPage(archiveReader, channelId, cursorTime, endTime, skipCount, pageSize);
				// An empty page ends the export, which is the normal exit once the range holds no
				// more events.
				if (results == null || results.Count == 0)
					break;
				// skipCount counts the events delivered at the last time, earlier pages included.
				// Example: times 5,6,6 leave cursor 6 and skip 2, so the next query starting at 6
				// skips those two.
				DateTime lastTime = results[0].TimeUtc;
				// When the page opens at a later time than the cursor, earlier counts no longer
				// apply and skipping restarts from zero.
				skipCount = lastTime == cursorTime ? skipCount : 0;
				foreach (AutoVPRSExportResult result in results)
				{
					if (result.TimeUtc == lastTime)
						skipCount++;
					else
						skipCount = 1;
					cursorTime = result.TimeUtc;
					lastTime = result.TimeUtc;
					// An event past endTime stops this page undelivered, and the loop condition
					// then ends the export.
					if (cursorTime > this.endTime)
						break;
				   this.onResult(result);
					// Polls once a second while paused; a cancel ends the wait within a second.
					while (isPaused() && !isCancelled())
						Thread.Sleep(1000);
					// Returning here still runs the finally block, so onCompleted is called on
					// cancel too.
					if (isCancelled())
						return;
				}
			} while (cursorTime <= this.endTime);
		}
		catch (ThreadAbortException)
		{ }
		catch (ThreadInterruptedException)
		{ }
		catch (Exception ex)
		{
			// Any other error, such as a field description LoadPage can't find, is logged and ends
			// the export.
			LogHost.LogException(ex, "fdkfkfdkfgkdvdf");
		}
		finally
		{
			// Runs alike after completion, cancellation, thread abort or interruption, and logged
			// errors.
			this.onCompleted?.Invoke();
		}
   }
	private static List<AutoVPRSExportResult> LoadPage(IArchiveEventsReader reader, Guid channel, DateTime from, DateTime to, int skip, int count)
   {
		List<AutoVPRSExportResult> results = new List<AutoVPRSExportResult>();
		var channels = new List<Guid>()
		{
			channel
		}.ToSelectedItemsStrict();
		// Queries only this channel and the plate event type across all event categories; skip and
		// count implement paging.
		var searchParams = new SpecialEventsSearchParams(channels, PlateEventTypeId, SelectedItems<EventCategories>.CreateAll(), from, to, true, skip, count);
		var events = reader.FindSpecialEvents(searchParams).Events;
		if (events != null && events.Length > 0)
		{
			EventDescription description = AnalystSettingsRegistry._QLouM8MJeLaghkwlzD5pf5ZA5Fg.EventDescriptions[PlateEventTypeId];
			// Each field is found by a case-insensitive substring of its name, taking the first
			// match; First throws when none matches. These lookups run once per page, not per
			// event.
			var plateTextField = description.FieldsDescription.First(x => x.Value.Name.IndexOf("plateText", StringComparison.OrdinalIgnoreCase) != -1).Value;
			var plateTextFormatField = description.FieldsDescription.First(x => x.Value.Name.IndexOf("plateTextFormat", StringComparison.OrdinalIgnoreCase) != -1).Value;
			var lastNameField = description.FieldsDescription.First(x => x.Value.Name.IndexOf("lastName", StringComparison.OrdinalIgnoreCase) != -1).Value;
			var firstNameField = description.FieldsDescription.First(x => x.Value.Name.IndexOf("firstName", StringComparison.OrdinalIgnoreCase) != -1).Value;
			var patronymicField = description.FieldsDescription.First(x => x.Value.Name.IndexOf("patronymic", StringComparison.OrdinalIgnoreCase) != -1).Value;
			var reliabilityField = description.FieldsDescription.First(x => x.Value.Name.IndexOf("reliability", StringComparison.OrdinalIgnoreCase) != -1).Value;
			var speedField = description.FieldsDescription.First(x => x.Value.Name.IndexOf("speed", StringComparison.OrdinalIgnoreCase) != -1).Value;
			var groupsField = description.FieldsDescription.First(x => x.Value.Name.IndexOf("groups", StringComparison.OrdinalIgnoreCase) != -1).Value;
			var carBrandField = description.FieldsDescription.First(x => x.Value.Name.IndexOf("carbrand", StringComparison.OrdinalIgnoreCase) != -1).Value;
			var carColorField = description.FieldsDescription.First(x => x.Value.Name.IndexOf("carcolor", StringComparison.OrdinalIgnoreCase) != -1).Value;
			var directionField = description.FieldsDescription.First(x => x.Value.Name.IndexOf("direction", StringComparison.OrdinalIgnoreCase) != -1).Value;
			// Direction is stored as an int, and the enum type named on its field attribute turns
			// it into a name.
			var directionEnumType = directionField.FieldInfo.GetCustomAttributes(true).OfType<EventEnumDescriptionForIntField>().First().EnumType;
			foreach (var archiveEvent in events)
			{
				int directionValue = (int)directionField.FieldInfo.GetValue(archiveEvent.RawEvent);
				string directionName = string.Empty;
				// Scans every enum value; with no match the name stays empty, and if several
				// values match the last one wins.
				foreach (var enumValue in Enum.GetValues(directionEnumType))
				{
					if ((int)enumValue == directionValue)
					{
						directionName = enumValue.ToString();
					}
				}
				// Text fields are char arrays turned into strings, and a null array yields an
				// empty string; Reliability and Speed are unboxed straight to double.
				results.Add(
				new AutoVPRSExportResult()
				{
					TimeUtc = archiveEvent.RawEvent.EventTime,
					PlateText = new string(plateTextField.FieldInfo.GetValue(archiveEvent.RawEvent) as char[]),
					PlateTextFormat = new string(plateTextFormatField.FieldInfo.GetValue(archiveEvent.RawEvent) as char[]),
					FirstName = new string(firstNameField.FieldInfo.GetValue(archiveEvent.RawEvent) as char[]),
					LastName = new string(lastNameField.FieldInfo.GetValue(archiveEvent.RawEvent) as char[]),
					Patronymic = new string(patronymicField.FieldInfo.GetValue(archiveEvent.RawEvent) as char[]),
					Reliability = (double)reliabilityField.FieldInfo.GetValue(archiveEvent.RawEvent),
					Speed = (double)speedField.FieldInfo.GetValue(archiveEvent.RawEvent),
					Groups = new string(groupsField.FieldInfo.GetValue(archiveEvent.RawEvent) as char[]),
					Carbrand = new string(carBrandField.FieldInfo.GetValue(archiveEvent.RawEvent) as char[]),
					Carcolor = new string(carColorField.FieldInfo.GetValue(archiveEvent.RawEvent) as char[]),
					Direction = directionName
				});
			}
		}
		return results;
   }
}
