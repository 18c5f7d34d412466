/*
 * Exports the plate-recognition events of one frame source between two dates, one page at a time,
 * and hands each event to a callback as an AutoVPRSExportResult. Run keeps a cursor made of the
 * last exported timestamp and a skip count, and passes both to FindExportResults for each page.
 * FindExportResults maps each raw event's fields into a result by reflection. Run returns when a
 * page is empty, an event falls after the end date, or the cancel delegate returns true. It logs
 * any other exception, and it calls the optional completion callback every time it ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Gardalor;
using Gardalor.Analysis.AutoVPRSCommon;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;
using log4net;

/// <summary>
/// Runs synchronously on the caller's thread, so every callback and the pause wait happen there.
/// </summary>
public class EventExportWorker
{
    private readonly IArchiveEventsReader _eventsReader;
    private readonly Guid _frameSourceId;
    private readonly DateTime _startDate;
    private readonly DateTime _endDate;
    private readonly int _maxRowsCount;
    /// <summary>
    /// Called once for each exported event, in the order the reader returns them.
    /// </summary>
    private readonly Action<AutoVPRSExportResult> _onResult;
    /// <summary>
    /// Polled after every delivered event, and it blocks further export while it returns true.
    /// </summary>
    private readonly Func<bool> _isPaused;
    private readonly Func<bool> _isCanceled;
    private readonly Action _onCompleted;

    /// <summary>
    /// Nothing is validated here, and only onCompleted may be null because Run checks it before the
    /// call.
    /// </summary>
    public EventExportWorker(
        IArchiveEventsReader eventsReader,
        Guid frameSourceId,
        DateTime startDate,
        DateTime endDate,
        int maxRowsCount,
        Action<AutoVPRSExportResult> onResult,
        Func<bool> isPaused,
        Func<bool> isCanceled,
        Action onCompleted = null)
    {
        _eventsReader = eventsReader;
        _frameSourceId = frameSourceId;
        _startDate = startDate;
        _endDate = endDate;
        _maxRowsCount = maxRowsCount;
        _onResult = onResult;
        _isPaused = isPaused;
        _isCanceled = isCanceled;
        _onCompleted = onCompleted;
    }

    /// <summary>
    /// Blocks until the export ends, and then calls the completion callback from the finally block
    /// even after a cancel or an error.
    /// </summary>
    public void Run()
    {
        try
        {
            var startDate = _startDate;
            const int skipOnDateCount = 0;

            int totalSkipCount = skipOnDateCount;
            do
            {
                // The skip count tells the reader how many events at startDate have already been
                // exported, so a page that starts on a shared timestamp does not repeat them.
                var results = FindExportResults(
                    _eventsReader, _frameSourceId, startDate, _endDate,
                    totalSkipCount,
                    _maxRowsCount);

                // An empty or null page means no events remain from the cursor onward.
                if (results == null || results.Count <= 0)
                    break;

                // The skip count ends as the number of exported events with the last timestamp,
                // earlier pages included, e.g. times 10,11,11 give startDate 11
                // and skip 2.
                var previousEventDate = results[0].TimeUtc;
                // If the page begins at a later time than the cursor, the earlier skip count no
                // longer applies, so it is reset before the loop counts the new timestamp.
                totalSkipCount = previousEventDate == startDate ? totalSkipCount : 0;

                foreach (var result in results)
                {
                    if (result.TimeUtc == previousEventDate)
                    {
                        totalSkipCount++;
                    }
                    else
                    {
                        totalSkipCount = 1;
                    }

                    startDate = result.TimeUtc;
                    previousEventDate = result.TimeUtc;

                    // Leaving the foreach here also ends the do-while, because startDate is now
                    // past _endDate.
                    if (startDate > _endDate)
                        break;

                    _onResult(result);

                    // Polls once a second, and a cancel also ends the wait.
                    while (_isPaused() && !_isCanceled())
                    {
                        Thread.Sleep(1000);
                    }

                    // Returning here skips the rest of the page, but the finally block still runs
                    // the completion callback.
                    if (_isCanceled())
                    {
                        return;
                    }
                }
            }
            while (startDate <= _endDate);

        }
        catch (ThreadAbortException)
        {
        }
        catch (ThreadInterruptedException)
        {
        }
        catch (Exception x)
        {
            // Thread abort and interrupt are caught above without logging, and every other
            // exception is logged here and ends the export.
            LogHost.LogException(x, "fdkfkfdkfgkdvdf");
        }
        finally
        {
            // Copies the delegate into a local before the null check and the call.
            var f = _onCompleted;

            if (f != null)
            {
                f();
            }
        }
    }

    /// <summary>
    /// Used both as the event-type filter in the search and as the key for the event description.
    /// </summary>
    public static readonly Guid PlateEventTypeId = new Guid("C9D6D086-C965-4CF8-AEF6-85B3894E3A4A");

    /// <summary>
    /// Returns at most _MaxCountResultRows results from one reader query, or an empty list when the
    /// query finds no events.
    /// </summary>
    private static List<AutoVPRSExportResult> FindExportResults(IArchiveEventsReader _ArchiveEventsReader, Guid _FrameSourceId, DateTime _StartDate,
        DateTime _EndDate, int _SkipOnDateCount, int _MaxCountResultRows)
    {
        List<AutoVPRSExportResult> list = new List<AutoVPRSExportResult>();
        List<Guid> guidList = new List<Guid> {_FrameSourceId};

        var result = _ArchiveEventsReader.FindSpecialEvents(new SpecialEventsSearchParams(guidList.ToSelectedItemsStrict(),
            PlateEventTypeId, SelectedItems<EventCategories>.CreateAll(), (DateTime?) _StartDate, (DateTime?) _EndDate,
            true, _SkipOnDateCount, _MaxCountResultRows, null, null));

        if (result.Events != null && result.Events.Length != 0)
        {
            EventDescription eventDescription = ApplicationHost.PluginHost.EventDescriptions[PlateEventTypeId];

            // Each field is found by a case-insensitive substring of its name, and First throws
            // InvalidOperationException when no name matches.
            EventFieldDescription plateTextField = eventDescription.FieldsDescription.First(x=>x.Value.Name.IndexOf("plateText", StringComparison.OrdinalIgnoreCase) != -1).Value;
            EventFieldDescription plateTextFormatField=  eventDescription.FieldsDescription.First(x=>x.Value.Name.IndexOf("plateTextFormat", StringComparison.OrdinalIgnoreCase) != -1).Value;
            EventFieldDescription lastNameField = eventDescription.FieldsDescription.First(x=>x.Value.Name.IndexOf("lastName", StringComparison.OrdinalIgnoreCase) != -1).Value;
            EventFieldDescription firstNameField = eventDescription.FieldsDescription.First(x=>x.Value.Name.IndexOf("firstName", StringComparison.OrdinalIgnoreCase) != -1).Value;
            EventFieldDescription patronymicField = eventDescription.FieldsDescription.First(x=>x.Value.Name.IndexOf("patronymic", StringComparison.OrdinalIgnoreCase) != -1).Value;
            EventFieldDescription reliabilityField = eventDescription.FieldsDescription.First(x=>x.Value.Name.IndexOf("reliability", StringComparison.OrdinalIgnoreCase) != -1).Value;
            EventFieldDescription speedField = eventDescription.FieldsDescription.First(x=>x.Value.Name.IndexOf("speed", StringComparison.OrdinalIgnoreCase) != -1).Value;
            EventFieldDescription groupsField = eventDescription.FieldsDescription.First(x=>x.Value.Name.IndexOf("groups", StringComparison.OrdinalIgnoreCase) != -1).Value;
            EventFieldDescription carBrandField = eventDescription.FieldsDescription.First(x=>x.Value.Name.IndexOf("carbrand", StringComparison.OrdinalIgnoreCase) != -1).Value;
            EventFieldDescription carColorField = eventDescription.FieldsDescription.First(x=>x.Value.Name.IndexOf("carcolor", StringComparison.OrdinalIgnoreCase) != -1).Value;
            EventFieldDescription directionField = eventDescription.FieldsDescription.First(x=>x.Value.Name.IndexOf("direction", StringComparison.OrdinalIgnoreCase) != -1).Value;

            // The direction field stores an int, and its attribute gives the enum type used to
            // turn that int into a name.
            Type enumType = directionField.FieldInfo.GetCustomAttributes(true).OfType<EventEnumDescriptionForIntField>().First().EnumType;
            foreach (IArchiveEvent archiveEvent in result.Events)
            {
                int directionValue = (int)directionField.FieldInfo.GetValue(archiveEvent.RawEvent);
                string direction = string.Empty;

                // If no enum member has the stored value, direction stays empty, and if several
                // members share it, the last one wins.
                foreach (var enumValue in Enum.GetValues(enumType))
                {
                    if ((int)enumValue == directionValue)
                    {
                        direction = enumValue.ToString();
                    }
                }

                list.Add(new AutoVPRSExportResult()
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
                    Direction = direction
                });
            }
        }
        return list;
    }
}
