/*
 * Pairs an IScheduledReportGenerator with the channel it reports on, so the engine can look up
 * both by action id. GenerateReportAsync passes only settings.ReportSettings to the wrapped
 * generator, together with the caller's token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Gardalor.Archiving;

namespace Gardalor.ScheduledReports
{
    internal sealed class ReportGenerator
    {
        private readonly IScheduledReportGenerator _generator;

        public ReportGenerator(IScheduledReportGenerator generator, RawChannelInfo channelInfo)
        {
            _generator = generator;
            ChannelInfo = channelInfo;
        }

        /// <summary>
        /// Read by the engine to build log text and to find every action that belongs to a channel
        /// when it is removed.
        /// </summary>
        public RawChannelInfo ChannelInfo { get; }

        public async Task<IScheduledReportResult> GenerateReportAsync(IScheduledReportSettingsForSend settings, CancellationToken token)
        {
            return await _generator.GenerateReportAsync(settings.ReportSettings, token);
        }
    }
}
