/*
 * Combines and pages event search results from the archive. The merge methods keep the first
 * result's events, append each event of the second that is not already present, and take the
 * earlier of the two minimum archive times. The search methods sort a result's events and cut a
 * page by offset and limit. Duplicates are found by a chain of checks: events are cast to
 * CoreEvent and their initiator, channel, category and raw event compared, the raw event either by
 * its unified-log type and parameters or field by field through reflection.
 */
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

public class ArchiveResultMerger : IEventSearchService
{
    public FindUnifiedLogEventsResult MergeUnifiedLogResults(FindUnifiedLogEventsResult firstResult, FindUnifiedLogEventsResult secondResult)
    {
        if (firstResult == null)
            throw new ArgumentNullException("firstResult");
        if (secondResult == null)
            throw new ArgumentNullException("secondResult");

        // A second result without an event list adds nothing, so the first result's time and
        // events go into the new result as they are.
        if (secondResult.EventsWithInitiator == null)
            return new FindUnifiedLogEventsResult(firstResult.MinArchiveTime, firstResult.EventsWithInitiator);

        var mergedList = MergeEventsLists(firstResult.EventsWithInitiator.ToList(), secondResult.EventsWithInitiator.ToList());
        return new FindUnifiedLogEventsResult(DateTimeExtensions2.EarliestOf(firstResult.MinArchiveTime, secondResult.MinArchiveTime), mergedList.ToArray());
    }

    public FindSpecialEventsResult MergeSpecialEventResults(FindSpecialEventsResult firstResult, FindSpecialEventsResult secondResult)
    {
        if (firstResult == null)
            throw new ArgumentNullException("firstResult");
        if (secondResult == null)
            throw new ArgumentNullException("secondResult");

        if (secondResult.Events == null)
            return new FindSpecialEventsResult(firstResult.MinArchiveTime, firstResult.Events);

        var mergedList = MergeEventsLists(firstResult.Events.ToList(), secondResult.Events.ToList());
        return new FindSpecialEventsResult(DateTimeExtensions2.EarliestOf(firstResult.MinArchiveTime, secondResult.MinArchiveTime), mergedList.ToArray());
    }

    public FindUnifiedLogEventsResult SearchUnifiedLogEvents(FindUnifiedLogEventsResult findResult, UnifiedLogEventsSearchParams searchParams)
    {
        var events = findResult.EventsWithInitiator.ToList();
        events = ApplyEventsSearchParams(events,
            searchParams.IsSearchFromBegin,
            searchParams.Offset,
            searchParams.Limit);

        return new FindUnifiedLogEventsResult(findResult.MinArchiveTime, events.ToArray());
    }

    public FindSpecialEventsResult SearchSpecialEvents(FindSpecialEventsResult findResult, SpecialEventsSearchParams searchParams)
    {
        var events = findResult.Events.ToList();
        events = ApplyEventsSearchParams(events,
            searchParams.IsSearchFromBegin,
            searchParams.Offset,
            searchParams.Limit);

        return new FindSpecialEventsResult(findResult.MinArchiveTime, events.ToArray());
    }

    /// <summary>
    /// Offset drops items from the side the search starts at, then limit keeps that many from the
    /// same side: with 10 sorted events, offset 2 and limit 3, a search from the beginning returns
    /// items 2–4, and a search from the end drops 8–9 and returns 5–7. An offset larger than the
    /// count empties the list, and a limit of 0 returns nothing.
    /// </summary>
    private static List<T> ApplyEventsSearchParams<T>(List<T> events, bool isSearchFromBegin, int offset, int limit)
    {
        var result = new List<T>();
        result.AddRange(events);
        // List.Sort uses the element type's default comparer, so the events must be comparable, or
        // Sort throws InvalidOperationException.
        result.Sort();
        if (offset > 0)
        {
            if (isSearchFromBegin)
            {
                //Если поиск с начала, то Offset - количество элементов, которое не должны попасть в выборку с начала
                if (result.Count < offset)
                    result.Clear();
                else
                    result.RemoveRange(0, offset);
            }
            else
            {
                //Если поиск с конца, то Offset - количество элементов, которое не должны попасть в выборку с конца
                if (result.Count < offset)
                    result.Clear();
                else
                    result.RemoveRange(result.Count - offset, offset);
            }
        }
        if (result.Count > limit)
        {
            //Если поиск с начала, значит удаляем с конца, т.к. отдадим только limit элементов с начала
            //посчитаем элемент с индексом limit и последующие ненужными
            //Если поиск с конца, значит удаляем с начала, т.к. нужно отдать только limit последних элементов
            result.RemoveRange(isSearchFromBegin ? limit : 0,
                result.Count - limit);
        }
        return result;
    }

    /// <summary>
    /// Мерджит списки событий. Фактически это продолжение одного списка другим.
    /// </summary>
    private static List<IArchiveEventWithInitiator> MergeEventsLists(List<IArchiveEventWithInitiator> firstList, List<IArchiveEventWithInitiator> secondList)
    {
        // Each candidate is compared against every event kept so far, so repeats inside the first
        // list are dropped too, and order is first-list events then new second-list events.
        var result = new List<IArchiveEventWithInitiator>();
        foreach (var archiveEvent in firstList)
        {
            if (!result.Any(resultEvent => AreEventsEquals(resultEvent, archiveEvent)))
                result.Add(archiveEvent);
        }
        foreach (var archiveEvent in secondList)
        {
            if (!result.Any(resultEvent => AreEventsEquals(resultEvent, archiveEvent)))
                result.Add(archiveEvent);
        }
        return result;
    }

    /// <summary>
    /// Same merge for special events; the overload is chosen by the lists' element type.
    /// </summary>
    private static List<IArchiveEvent> MergeEventsLists(List<IArchiveEvent> firstList, List<IArchiveEvent> secondList)
    {
        var result = new List<IArchiveEvent>();
        foreach (var archiveEvent in firstList)
        {
            if (!result.Any(resultEvent => AreEventsEquals(resultEvent, archiveEvent)))
                result.Add(archiveEvent);
        }
        foreach (var archiveEvent in secondList)
        {
            if (!result.Any(resultEvent => AreEventsEquals(resultEvent, archiveEvent)))
                result.Add(archiveEvent);
        }
        return result;
    }

    private static bool AreEventsEquals(IArchiveEventWithInitiator firstEvent, IArchiveEventWithInitiator secondEvent)
    {
        try
        {
            // An event that is not a CoreEvent makes the cast throw, and so does a null initiator
            // inside the comparison; the exception is logged and the pair counts as different, so
            // the event is kept in the merge.
            return AreCoreEventsEquals((CoreEvent)firstEvent, (CoreEvent)secondEvent);
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Error Compared Events for Event Log");
            return false;
        }
    }

    private static bool AreEventsEquals(IArchiveEvent firstEvent, IArchiveEvent secondEvent)
    {
        try
        {
            return AreCoreEventsEquals((CoreEvent)firstEvent, (CoreEvent)secondEvent);
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Error comparing special events");
            return false;
        }
    }

    private static bool AreCoreEventsEquals(CoreEvent firstEvent, CoreEvent secondEvent)
    {
        var firstInitiator = firstEvent.EventInitiator;
        var secondInitiator = secondEvent.EventInitiator;
        // Initiator, channel and category must all match before the more costly raw-event
        // comparison runs.
        if (!firstInitiator.Equals(secondInitiator))
            return false;
        if (!firstEvent.ChannelId.Equals(secondEvent.ChannelId))
            return false;
        if (!firstEvent.EventCategory.Equals(secondEvent.EventCategory))
            return false;
        if (!AreRawEventsEquals(firstEvent.RawEvent, secondEvent.RawEvent))
            return false;
        return true;
    }

    private static bool AreRawEventsEquals(RawEvent firstEvent, RawEvent secondEvent)
    {
        var firstIsUnifiedLogEvent = firstEvent is UnifiedLogEvent;
        var secondIsUnifiedLogEvent = secondEvent is UnifiedLogEvent;
        // Matching on the unified-log type first means a unified-log event never equals another
        // raw event, and it makes the cast below valid for both.
        if (firstIsUnifiedLogEvent != secondIsUnifiedLogEvent)
            return false;

        if (!firstEvent.EventTime.Equals(secondEvent.EventTime))
            return false;

        if(firstEvent is UnifiedLogEvent)
            return AreUnifiedLogEventsEquals((UnifiedLogEvent)firstEvent, (UnifiedLogEvent)secondEvent);

        return AreRawEventsEqualsByReflection(firstEvent, secondEvent);
    }

    private static bool AreRawEventsEqualsByReflection(RawEvent firstEvent, RawEvent secondEvent)
    {
        var firstEventType = firstEvent.GetType();
        var secondEventType = secondEvent.GetType();
        if (firstEventType != secondEventType)
            return false;

        // Compares every public and non-public instance field of the runtime type, so the two
        // events must be of exactly the same type and hold equal values in each field.
        var fields = firstEventType.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        foreach (var fieldInfo in fields)
        {
            var firstEventValue = fieldInfo.GetValue(firstEvent);
            var secondEventValue = fieldInfo.GetValue(secondEvent);
            if (!AreObjectsEquals(firstEventValue, secondEventValue))
                return false;
        }

        return true;
    }

    private static bool AreUnifiedLogEventsEquals(UnifiedLogEvent firstEvent, UnifiedLogEvent secondEvent)
    {
        if (!firstEvent.EventType.Equals(secondEvent.EventType))
            return false;
        var firstParams = firstEvent.EventParams;
        var secondParams = secondEvent.EventParams;
        int firstEventLength = firstParams.Length;
        int secondEventHashCode = secondParams.Length;
        if (firstEventLength != secondEventHashCode)
            return false;
        for (int i = 0; i < firstEventLength; i++)
        {
            // Parameters are compared by position, so the same values in a different order count
            // as different.
            if (!AreObjectsEquals(firstParams[i], secondParams[i]))
                return false;
        }

        return true;
    }

    private static bool AreObjectsEquals(object firstObject, object secondObject)
    {
        // Two nulls are equal; a null first value equals nothing else.
        if (firstObject == null)
            return secondObject == null;

        var firstIsCharArray = firstObject is char[];
        var secondIsCharArray = secondObject is char[];
        // Arrays are compared by content, because Equals on an array compares references: two
        // separate byte arrays holding {1, 2} match here. Only char and byte arrays get this; a
        // type mismatch returns false before any cast can throw.
        if (firstIsCharArray != secondIsCharArray)
            return false;

        if (firstIsCharArray)
            return AreCharArraysEquals((char[])firstObject, (char[])secondObject);

        var firstIsBytesArray = firstObject is byte[];
        var secondIsBytesArray = secondObject is byte[];
        if (firstIsBytesArray != secondIsBytesArray)
            return false;

        if (firstIsBytesArray)
            return AreByteArraysEquals((byte[])firstObject, (byte[])secondObject);

        return firstObject.Equals(secondObject);
    }

    private static bool AreCharArraysEquals(char[] firstArray, char[] secondArray)
    {
        int firstLength = firstArray.Length;
        int secondLength = secondArray.Length;
        if (firstLength != secondLength)
            return false;
        for (int i = 0; i < firstLength; i++)
        {
            if (firstArray[i] != secondArray[i])
                return false;
        }
        return true;
    }

    private static bool AreByteArraysEquals(byte[] firstArray, byte[] secondArray)
    {
        int firstLength = firstArray.Length;
        int secondLength = secondArray.Length;
        if (firstLength != secondLength)
            return false;
        for (int i = 0; i < firstLength; i++)
        {
            if (firstArray[i] != secondArray[i])
                return false;
        }
        return true;
    }
}
