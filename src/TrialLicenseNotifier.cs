/*
 * Run looks up recent trial licence expiry system events through the archive event reader. It then
 * raises TrialLicenseExpiring with the events whose expiry is still in the future.
 * CreateSearchParams limits the search to the core system source, the event type's GUID, all
 * categories, the last nine days and one result. Exceptions from the search, the cast or the event
 * handlers are logged and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;

public class TrialLicenseNotifier : IRunnable
{
    private readonly IArchiveEventsReader _eventReader;

    public TrialLicenseNotifier(IArchiveEventsReader eventReader)
    {
        if (eventReader is null)
        {
            throw new ArgumentNullException(nameof(eventReader));
        }
        
        _eventReader = eventReader;
    }

    public event EventHandler<PluginTrialLicenseExpiringEventArgs> TrialLicenseExpiring;

    public void Run()
    {
        try
        {
            var searchParams = CreateSearchParams();
            var result = _eventReader.FindSpecialSystemEvents(searchParams);
            if (result.Events.Any() == false)
            {
                return;
            }

            // Cast throws if any raw event is not a PluginTrialLicenseExpiringEvent; the catch
            // then logs the error and no notification is raised.
            var expiringEvents = result.Events
                .Select(x => x.RawEvent)
                .Cast<PluginTrialLicenseExpiringEvent>()
                .Where(x => x.ExpiringDateTime > DateTime.UtcNow)
                .ToList();

            if (expiringEvents.Any() == false)
            {
                return;
            }

            var args = new PluginTrialLicenseExpiringEventArgs(expiringEvents);
            TrialLicenseExpiring?.Invoke(this, args);
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Error occurred while requesting for trial plugin license expiring(6C916BD5-A190-4D8D-BA53-CBD2175EF238)");
        }
    }

    private SpecialEventsSearchParams CreateSearchParams()
    {
        var sourceIds = SelectedItemsStrict<Guid>.CreateStrictSelective(new List<Guid> {CoreEvent.SystemEventId});

        var eventTypeId = typeof(PluginTrialLicenseExpiringEvent).GUID;
        var categories = SelectedItems<EventCategories>.CreateAll();

        var now = DateTime.UtcNow;
        var period = TimeSpan.FromDays(9);
        // The window runs from nine days before now up to now, both in UTC and both taken from a
        // single reading of the clock, so they stay consistent.
        var from = now - period;

        const int limit = 1;

        return new SpecialEventsSearchParams
        (
            sourceIds, eventTypeId, categories,
            from, now,
            false, 0, limit,
            string.Empty,
            null, true, null
        );
    }
}
