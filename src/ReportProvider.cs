/*
 * Builds the report list. A standard subset of plugin reports comes first, followed by every
 * IReport from the locator. The standard subset is chosen from the configured SEC channels: the
 * ids of every analyst and event processor attached to any channel are collected. Each
 * IPluginReport whose ReportAttachToPluginAttribute names one of those ids is kept, with at most
 * one report per concrete type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Gardalor;
using Gardalor.Config;
using Gardalor.GUI.Reports;

public class ReportProvider
{
    private readonly IReportProvider reportLocator;
    private readonly IChannelsConfigReader channelsConfigReader;

    public ReportProvider(
        IReportProvider reportLocator,
        IChannelsConfigReader channelsConfigReader)
    {
        if (reportLocator == null)
            throw new ArgumentNullException("reportLocator");

        if (channelsConfigReader == null)
            throw new ArgumentNullException("channelsConfigReader");

        this.reportLocator = reportLocator;
        this.channelsConfigReader = channelsConfigReader;
    }

    public IReport GetReport(Type reportType)
    {
        return reportLocator.GetReport<IReport>(reportType);
    }

    public List<IReport> GetReports()
    {
        List<IReport> ret = new List<IReport>();
        IEnumerable<IReport> standardServerReports = GetStandardServerReports();
        IEnumerable<IReport> pluginReports = reportLocator.GetReports<IReport>();
        ret.AddRange(standardServerReports);
        ret.AddRange(pluginReports);
        return ret;
    }

    private IEnumerable<IReport> GetStandardServerReports()
    {
        // Holds each attached id only once, because the Contains checks skip ids already added. If
        // two channels both attach analyst A, A is stored once.
        List<Guid> notRecommendedPlugins = new List<Guid>();
        IEnumerable<SecChannel> secs = channelsConfigReader.SecChannels;
        foreach (SecChannel sec in secs)
        {
            foreach (Guid analystId in sec.AttachedAnalysts.Where(a => !notRecommendedPlugins.Contains(a)))
            {
                notRecommendedPlugins.Add(analystId);
            }

            foreach (Guid eventProcessorId in sec.AttachedEventProcessors.Where(ep => !notRecommendedPlugins.Contains(ep)))
            {
                notRecommendedPlugins.Add(eventProcessorId);
            }
        }

        return GetStandardServerReports(reportLocator.GetReports<IPluginReport>(), notRecommendedPlugins);
    }

    private static IEnumerable<IReport> GetStandardServerReports(IEnumerable<IPluginReport> collection, IReadOnlyCollection<Guid> notRecommendedPlugins)
    {
        List<IReport> result = new List<IReport>();

        foreach (IPluginReport item in collection)
        {
            // GetCustomAttributes(true) also returns attributes inherited from base classes.
            foreach (ReportAttachToPluginAttribute attribute in item.GetType().GetCustomAttributes(true).OfType<ReportAttachToPluginAttribute>())
            {
                Guid reportParentPluginId;

                // An unparsable value logs a warning, and break abandons this report's remaining
                // attributes, so the loop moves on to the next report.
                if (!Guid.TryParse(attribute.Value, out reportParentPluginId))
                {
                    LogHost.LogWarning("The report attached to the plugin is given by an invalid guide");
                    break;
                }

                // !All(p != id) holds exactly when the id is in the list. With the list [A, B], an
                // attribute naming B passes and one naming C does not.
                if (!notRecommendedPlugins.All(p => p != reportParentPluginId))
                {
                    // Only the first report of each concrete type is kept, and later instances of
                    // the same type are dropped.
                    if (result.Any(r => r.GetType() == item.GetType()))
                    {
                        break;
                    }

                    result.Add(item);

                    // After the first matching attribute, this report's other attributes are not
                    // checked.
                    break;
                }
            }
        }

        return result;
    }
}
