/*
 * Builds the list of reports to show from two sources. The first is the plugin reports whose
 * attributes attach them to a plugin configured on some channel; the second is every report
 * registered with the wrapped IReportProvider. GetAvailableReports gathers the distinct analyst
 * and event-processor ids across all channels and adds one fixed id when another fixed id is
 * present. FilterAttachedReports then keeps the plugin reports tied to any of those ids.
 * GetAllReports joins both lists and, when two given plugin ids both occur, drops one report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Config;
using Gardalor.GUI.Reports;

public class ReportProvider
{
    private readonly IReportProvider _reportProvider;
    private readonly IChannelsConfigReader _channelsConfigReader;

    public ReportProvider(
        IReportProvider reportLocator,
        IChannelsConfigReader channelsConfigReader)
    {
        if (reportLocator == null)
        {
            throw new ArgumentNullException("reportLocator");
        }
        if (channelsConfigReader == null)
        {
            throw new ArgumentNullException("channelsConfigReader");
        }

        this._reportProvider = reportLocator;
        this._channelsConfigReader = channelsConfigReader;
    }

    public IReport FindReport(Type reportType)
    {
        // The lookup by type goes straight to the wrapped provider, with no channel filtering.
        return this._reportProvider.GetReport<IReport>(reportType);
    }

    public List<IReport> GetAllReports()
    {
        List<IReport> res = new List<IReport>();
        IEnumerable<IReport> avaliableReports = this.GetAvailableReports();
        IEnumerable<IReport> reportsRegisteredInCore = this._reportProvider.GetReports<IReport>();

        res.AddRange(avaliableReports);
        // Attached reports come first, and nothing here removes a report that appears in both
        // sources.
        res.AddRange(reportsRegisteredInCore);

        bool numberAndAlphabeticSortingNeeded = res.Any(
                x => x.PluginId == Guid.Parse("5E779E1C-6AC9-4561-A004-1F4B11760B31"));

        // This is true only when reports with both fixed plugin ids are in the list.
        bool numberSortingNeeded = res.Any(
                x => x.PluginId == Guid.Parse("B102C212-4E53-3BA0-83A3-E761274BCBA9")) && numberAndAlphabeticSortingNeeded;

        if (numberSortingNeeded)
        {
            // Only the first report with that id is removed; any further ones stay.
            res.Remove(res.First(x => x.PluginId == Guid.Parse("B102C212-4E53-3BA0-83A3-E761274BCBA9")));
        }

        return res;
    }

    private IEnumerable<IReport> GetAvailableReports()
    {
        IEnumerable<SecChannel> secChannels = this._channelsConfigReader.SecChannels;
        List<Guid> newAttachedPlugins = new List<Guid>();

        foreach (SecChannel channel in secChannels)
        {
            // The Where filter reads the list as it grows, so an id repeated within or across
            // channels is added once.
            foreach (Guid analyst in channel.AttachedAnalysts.Where(x => !newAttachedPlugins.Contains(x)))
            {
                newAttachedPlugins.Add(analyst);
            }

            foreach (Guid eventProcessor in channel.AttachedEventProcessors.Where(x => !newAttachedPlugins.Contains(x)))
            {
                newAttachedPlugins.Add(eventProcessor);
            }
        }

        // The second fixed id is added only when the first is attached to some channel, so reports
        // tied to the second id pass the filter in that case.
        if (newAttachedPlugins.Contains(Guid.Parse("F5F3730A-715B-402D-A660-EAAE2832A613")))  
        {
            newAttachedPlugins.Add(Guid.Parse("82DC8120-DFC9-4F21-A6B6-CC4033414A2C"));
        }

        return FilterAttachedReports(this._reportProvider.GetReports<IPluginReport>(), newAttachedPlugins);
    }

    private static IEnumerable<IReport> FilterAttachedReports(IEnumerable<IPluginReport> pluginReportsBounded, IReadOnlyCollection<Guid> avaliableAnalysts)
    {
        List<IReport> res = new List<IReport>();

        foreach (IPluginReport report in pluginReportsBounded)
        {
            // A report may carry several attach attributes, inherited ones included, and they are
            // tried in order until one settles the report.
            foreach (
                ReportAttachToPluginAttribute attachToPluginAttribute in
                    report.GetType().GetCustomAttributes(true).OfType<ReportAttachToPluginAttribute>())
            {
                Guid pluginGuid;

                if (!Guid.TryParse(attachToPluginAttribute.Value, out pluginGuid))
                {
                    ErrorLogger.Error("У отчета привязанного к плагину, задан невалидный гуид");
                    // An unparsable id ends the check for this report and leaves it out, even if a
                    // later attribute would match.
                    break;
                }

                if (avaliableAnalysts.All(guid => guid != pluginGuid))
                {
                    // This attribute's plugin is not attached, so the report's next attribute is
                    // tried.
                    continue;
                }

                // Reports are deduplicated by runtime type, so a second instance of the same class
                // is skipped.
                if (res.Any(r => r.GetType() == report.GetType()) == false)
                {
                    res.Add(report);
                }
                // One matching attribute is enough, and the rest are not checked.
                break;
            }
        }

        return res;
    }
}
