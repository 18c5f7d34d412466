/*
 * Runs scheduled mail reports in the background. AddActionsByChannel registers each report action
 * of a channel: it queues the action id and maps it to the matching generator. It starts the
 * worker loop when needed. GenerateReport, called when an action fires, stores that action's send
 * settings as pending. The worker loop polls the queue for action ids. For each id it consumes any
 * pending settings, generates the report and mails it. RemoveActionsByChannelId drops a channel's
 * actions and stops the loop once no generators remain.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Gardalor.Action_;
using Gardalor.Archiving;
using Gardalor.Config;

using CommonTools.Structures;

namespace Gardalor.ScheduledReports
{
    public sealed class ScheduledReportEngine
    {
        /// <summary>
        /// Pending send settings keyed by action id. A key exists only between a trigger and the
        /// send that consumes it.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, IScheduledReportSettingsForSend> _activeReportsByActionId;
        /// <summary>
        /// Holds one generator per action id. Its emptiness decides whether the worker loop starts
        /// or stops.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, ReportGenerator> _reportGeneratorsByActionId;
        private readonly CircularConcurrentQueue<Guid> _reportQueueByActionId;
        private readonly IScheduledReportSender<MailScheduledReportSettingsForSend> _sender;

        private readonly IMcLogger _logger = LogHost.GetLogger2("ScheduledReports");
        /// <summary>
        /// Replaced by StartEngine each time the loop starts. A null or cancelled source means no
        /// loop is running.
        /// </summary>
        private CancellationTokenSource _tokenSource;

        public ScheduledReportEngine()
        {
            _reportQueueByActionId = new CircularConcurrentQueue<Guid>();
            _activeReportsByActionId = new ConcurrentDictionary<Guid, IScheduledReportSettingsForSend>();
            _reportGeneratorsByActionId = new ConcurrentDictionary<Guid, ReportGenerator>();
            _sender = new MailScheduledReportSender();

            _logger.LogInfo("Report engine created");
        }

        /// <summary>
        /// Errors, including an action that yields no settings (First on an empty sequence), are
        /// logged and not rethrown.
        /// </summary>
        public void GenerateReport(ISendScheduledReportAction sendScheduledReportAction)
        {
            try {
                var actionId = sendScheduledReportAction.ActionId;
                _logger.LogInfo($"Report action {actionId} started");

                // Checked before the lookup so an engine with no generators returns with a more
                // specific log line.
                if (_reportGeneratorsByActionId.Count == 0) {
                    _logger.LogInfo($"Report generators list is empty (no analysts enabled), skipping report generation for action {actionId}...");
                    return;
                }

                if (!TryGetChannelInfoStringByActionId(actionId, out var channelInfo)) {
                    _logger.LogInfo($"The generator for action {actionId} was not found (possibly the analyst is turned off), skipping report generation...");
                    return;
                }

                string channelInfoString = $"{channelInfo.Id} {channelInfo.Name} {channelInfo.Ip}";

                InitSendReportAction(sendScheduledReportAction, channelInfo.Id);
                string state = _activeReportsByActionId.ContainsKey(actionId) ? "replaced" : "added";
                _logger.LogInfo($"Report settings for {channelInfoString} is {state}");
                // Overwrites any settings still pending for this id, so two triggers before the
                // loop reaches it produce one report with the later settings.
                _activeReportsByActionId[actionId] = sendScheduledReportAction.CreateReportSettingsForSend().First();
            } catch (Exception ex) {
                _logger.LogException(ex, "Failed to generate a scheduled report");
            }
        }



        public void AddActionsByChannel(SecChannel secChannel, IReadOnlyList<IScheduledReportGenerator> generators)
        {
            var actions = secChannel.SheduledTasksList.SelectMany(task => task.Actions.OfType<ISendScheduledReportAction>());

            foreach (var sendScheduledReportAction in actions) {
                var actionId = sendScheduledReportAction.ActionId;
                var channelInfo = new RawChannelInfo(
                    secChannel.Id,
                    secChannel.Name,
                    secChannel.Ip);

                try {
                    InitSendReportAction(sendScheduledReportAction, secChannel.Id);
                    var report = sendScheduledReportAction.CreateReportSettingsForSend().First();
                    // The id is queued even if no generator matches below. Such an id is then
                    // skipped during processing because no generator is found for it.
                    _reportQueueByActionId.Enqueue(actionId);

                    AddReportGenerators(actionId, report.AnalystId, channelInfo, generators);
                } catch (Exception ex) {
                    _logger.LogException(ex, $"Failed to create report generator for action {actionId} on channel {secChannel.Id}");
                }
            }

            // The loop starts only if it has never run or was cancelled, and at least one
            // generator was registered.
            if ((_tokenSource == null || _tokenSource.IsCancellationRequested) && !_reportGeneratorsByActionId.IsEmpty) {
                StartEngine();
            }
        }

        private void AddReportGenerators(Guid actionId,
                                         Guid analystId,
                                         RawChannelInfo channelInfo,
                                         IEnumerable<IScheduledReportGenerator> generators)
        {
            foreach(var generator in generators) {
                // An analyst is matched by comparing its id with the GUID of the generator's
                // runtime type.
                if (!analystId.Equals(generator.GetType().GUID)) {
                    continue;
                }

                var reportGenerator = new ReportGenerator(generator, channelInfo);

                // TryAdd fails when the action id already has a generator, for example when the
                // same channel is added twice. That is logged and the next candidate is tried.
                if (!_reportGeneratorsByActionId.TryAdd(actionId, reportGenerator)) {
                    _logger.LogError($"Failed to add analyst {analystId} for action {actionId}");
                    continue;
                }

                _logger.LogInfo($"Channel {channelInfo.Name} added");

                // Stops at the first successful add, so an action gets at most one generator.
                break;
            }
        }

        /// <summary>
        /// The ids are collected first and removed afterwards, so the dictionary is not changed
        /// while it is being enumerated.
        /// </summary>
        public void RemoveActionsByChannelId(Guid channelId)
        {
            var actions = new List<Guid>();

            foreach (var pair in _reportGeneratorsByActionId) {
                var reportChannelId = pair.Value.ChannelInfo.Id;
                if (reportChannelId.Equals(channelId)) {
                    actions.Add(pair.Key);
                }
            }

            RemoveActions(actions);
            if (_reportGeneratorsByActionId.Count == 0) {
                StopEngine();
            }

            _logger.LogInfo($"All action for channel {channelId} had been removed");
        }

        private void RemoveActions(IEnumerable<Guid> actions)
        {
            foreach (var actionId in actions) {
                // Even when the generator is already gone, the id is still removed from the queue.
                if (!_reportGeneratorsByActionId.TryRemove(actionId, out var reportGenerator)) {
                    _logger.LogError("Failed to remove element from scheduled reports");
                }

                _reportQueueByActionId.RemoveItem(actionId);
            }
        }

        private void StartEngine()
        {
            _tokenSource = new CancellationTokenSource();
            // No one awaits this task, so exceptions from the loop are caught and logged inside
            // it. The lambda reads _tokenSource at run time.
            var task = new Task(async () => {
                try {
                    await ProcessScheduledReports(_tokenSource.Token);
                } catch (Exception ex) {
                    _logger.LogException(ex, "Error in scheduled report engine");
                }
            }, TaskCreationOptions.LongRunning);
            task.Start();
            _logger.LogInfo("Report engine started");
        }

        private void StopEngine()
        {
            // Repeated stops are no-ops once the source is cancelled.
            if (_tokenSource == null || _tokenSource.IsCancellationRequested) {
                return;
            }
            _tokenSource.Cancel();
            _logger.LogInfo("Report engine stopped");
        }


        private async Task MakeAndSendReportAsync(Guid actionId, CancellationToken token)
        {
            // TryRemove consumes the pending settings first, so each trigger sends at most once.
            // If a later lookup fails, those settings are dropped.
            if (!_activeReportsByActionId.TryRemove(actionId, out var settingsForSend))
                return;

            if (!_reportGeneratorsByActionId.TryGetValue(actionId, out var reportGenerator))
                return;

            var analystId = settingsForSend.AnalystId;

            if (!TryGetChannelInfoStringByActionId(actionId, out var channelInfo)) {
                _logger.LogInfo($"The generator for action {actionId} was not found (possibly the analyst is turned off), skipping report generation...");
                return;
            }

            var channelInfoString = $"{channelInfo.Id} {channelInfo.Name} {channelInfo.Ip}";
            _logger.LogInfo($"Generating a report for channel {channelInfoString}, analystId {analystId}");

            // This check, together with the one before sending, lets a stop between the two steps
            // skip the remaining work. The exception that ends the loop is
            // OperationCanceledException.
            token.ThrowIfCancellationRequested();

            var content = await reportGenerator.GenerateReportAsync(settingsForSend, token);

            _logger.LogInfo($"Sending a report for channel {channelInfoString}, analystId {analystId}");

            token.ThrowIfCancellationRequested();
            // The cast assumes mail settings. Any other settings type throws, and the loop logs
            // the error and goes on to the next id.
            await _sender.Send(content, (MailScheduledReportSettingsForSend)settingsForSend, token);

            _logger.LogInfo($"Sent a report for channel {channelInfoString}, analystId {analystId}");
        }

        private bool TryGetChannelInfoStringByActionId(Guid actionId, out RawChannelInfo channelInfo)
        {
            // A null entry is treated the same as a missing one.
            if (!(_reportGeneratorsByActionId.TryGetValue(actionId, out var reportGenerator) && reportGenerator != null)) {
                channelInfo = null;
                return false;
            }

            channelInfo = reportGenerator.ChannelInfo;
            return true;
        }

        /// <summary>
        /// Cancellation exceptions end the loop. Any other exception is logged, and polling
        /// continues with the next item.
        /// </summary>
        private async Task ProcessScheduledReports(CancellationToken token)
        {
            while (!token.IsCancellationRequested) {
                try {
                    if (!_reportQueueByActionId.TryGetNextItem(out var actionId)) {
                        // When nothing is available it waits 100 ms. Cancelling the token during
                        // the wait throws TaskCanceledException, which breaks the loop.
                        await Task.Delay(100, token);
                        continue;
                    }

                    await MakeAndSendReportAsync(actionId, token);
                }
                catch (TaskCanceledException)
                {
                    break;
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception ex) {
                    _logger.LogException(ex, "Exception in scheduled report engine");
                }
            }
        }

        /// <summary>
        /// Both callers run this before CreateReportSettingsForSend, so the action is bound to an
        /// action host created for its channel.
        /// </summary>
        private static void InitSendReportAction(ISendScheduledReportAction scheduledReportAction, Guid channelId)
        {
            var actionHost = ActionHostFactory.Create(channelId);
            scheduledReportAction.Initialize(actionHost);
        }
    }
}
