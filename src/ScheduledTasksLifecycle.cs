using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Gardalor;
using Gardalor.Action_;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Schedule;
using Gardalor.ScheduledReports;

/// <summary>
/// Runs the scheduled tasks of the channels that the server serves, as each channel's recorder
/// ran them: a SchedulePool per channel over its SheduledTasksList, asked each second to start what
/// is due, and one ScheduledReportEngine that the pools' report actions feed (ReportGenerationDue)
/// with the report-making analysts enabled on the channel as its generators; a live channel hands
/// its events to those of them that take events (an event queue of the channel). Stop terminates them.
/// </summary>
internal class ScheduledTasksLifecycle : IServerLifecycle
{
	/// <summary>
	/// The analysts in the program that make scheduled reports; a channel gets those enabled on it.
	/// </summary>
	private static readonly Type[] ReportGeneratorTypes = typeof(IScheduledReportGenerator).Assembly.GetTypes()
		.Where(type => typeof(IScheduledReportGenerator).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface).ToArray();

	private readonly ICommonConfigReader _configReader;
	private readonly Dictionary<Guid, SchedulePool> _pools = new Dictionary<Guid, SchedulePool>();
	private ScheduledReportEngine _reportEngine;
	private Timer _timer;

	public ScheduledTasksLifecycle(ICommonConfigReader configReader)
	{
		_configReader = configReader;
	}

	public void StartServices()
	{
		ActionHostFactory.Initialize(_configReader);
		_reportEngine = new ScheduledReportEngine();
		if (_configReader.ConfigExists)
		{
			foreach (var channel in _configReader.GetCommonConfig().ChannelsConfig.SecChannels)
			{
				if (VideoServerFacade.IsProviderAvailable && VideoServerFacade.GetServerRealTimeCameraChannel(channel.Id) != null)
					StartChannel(channel);
			}
		}
		_timer = new Timer(state => StartDueTasks(), null, 0, 1000);
		LogHost.ApplicationLogger.LogInfo("Schedule pools created: " + _pools.Count + " channel(s); scheduled report engine created.");
	}

	/// <summary>
	/// The channel's report actions, given their services, go to the report engine before the pool
	/// copies the tasks, so the copies carry the ids the engine knows them by. A copy that comes due
	/// is given its services before the engine initializes it.
	/// </summary>
	public void StartChannel(SecChannel channel)
	{
		var tasks = channel.SheduledTasksList;
		foreach (var action in tasks.SelectMany(task => task.Actions).OfType<ISendScheduledReportAction>())
			FieldDependenciesInjectorProvider.GetDependenciesInjector().InjectDependencies(action);
		var generators = ReportGeneratorTypes.Where(type => channel.IsAnalyticEnabled(type.GUID))
			.Select(type => (IScheduledReportGenerator)Activator.CreateInstance(type)).ToList();
		var liveChannel = VideoServerFacade.IsProviderAvailable ? VideoServerFacade.GetServerRealTimeCameraChannel(channel.Id) : null;
		foreach (var generator in generators.OfType<IQueueWriter<CoreEvent>>())
			liveChannel?.AttachEventQueue(generator.GetType().GUID, generator);
		_reportEngine.AddActionsByChannel(channel, generators);
		var pool = new SchedulePool(channel.Id, tasks, "Schedule_" + channel.Name,
			string.Format("Load all tasks in channel. Channel: {0}, id = {1}", channel.Name, channel.Id),
			string.Format("Load list of last ran tasks. Channel: {0}, id = {1}", channel.Name, channel.Id));
		pool.ReportGenerationDue += GenerateReport;
		lock (_pools)
			_pools[channel.Id] = pool;
		pool.StartTasksFromPoolIfNeed();
	}

	public void StopServices()
	{
		_timer?.Dispose();
		lock (_pools)
		{
			foreach (var pool in _pools)
			{
				pool.Value.ReportGenerationDue -= GenerateReport;
				var liveChannel = VideoServerFacade.IsProviderAvailable ? VideoServerFacade.GetServerRealTimeCameraChannel(pool.Key) : null;
				foreach (var type in ReportGeneratorTypes)
					liveChannel?.DetachEventQueue(type.GUID);
				_reportEngine.RemoveActionsByChannelId(pool.Key);
				pool.Value.Terminate();
			}
			_pools.Clear();
		}
	}

	private void GenerateReport(ISendScheduledReportAction action)
	{
		FieldDependenciesInjectorProvider.GetDependenciesInjector().InjectDependencies(action);
		_reportEngine.GenerateReport(action);
	}

	/// <summary>
	/// A pool's worker ends when the day's tasks are done; asking again starts the next day's.
	/// </summary>
	private void StartDueTasks()
	{
		lock (_pools)
		{
			foreach (var pool in _pools.Values)
				pool.StartTasksFromPoolIfNeed();
		}
	}
}
