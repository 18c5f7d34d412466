/*
 * Launches and supervises an external Gateway process and passes it configuration changes.
 * HasPendingChanges is the launch path: on its first call and afterwards once per 15-second
 * window, it checks the Gateway port, and if the check fails it starts the executable with
 * base64-encoded settings and waits up to 15 seconds. GetValue turns that result into a URL.
 * NotifyConfigChanged sends a CommonConfig to the local Gateway, and Dispose kills the processes
 * found by the Gateway component name, only on its first call.
 */
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.Util;
using System;
using System.Diagnostics;
using System.IO;

public class GatewayController : IDisposable, IConfigChangeTracker
{
	private readonly GatewaySettings _settings;

	private const int DefaultPort = 8089;

	private const int StartTimeoutMs = 15000;

	private int? _lastStartAttemptTick;

	private volatile bool _disposed;

	private readonly IProcessLauncher _processLauncher;

	private readonly IEnvironmentInfo _environmentInfo;

	private readonly IMcLogger _logger;

	private readonly object _syncRoot = new object();

	public GatewayController(GatewaySettings settings, IProcessLauncher processLauncher, IEnvironmentInfo environmentInfo)
	{
		_processLauncher = processLauncher;
		_environmentInfo = environmentInfo;
		_settings = (settings ?? new GatewaySettings());
		_logger = LogHost.GetLogger2("GatewayController");
	}

	public bool HasPendingChanges()
	{
		if (_disposed)
		{
			return false;
		}
		lock (_syncRoot)
		{
			// Inside the window, before ResetTickIfExpired reports it as expired, the method
			// returns true without checking or launching anything.
			bool mayStart = false;
			if (!_lastStartAttemptTick.HasValue)
			{
				_lastStartAttemptTick = Environment.TickCount;
				mayStart = true;
			}
			else if (DateTimeExtensions2.ResetTickIfExpired(ref _lastStartAttemptTick, 15000.0, false))
			{
				mayStart = true;
			}
			if (!mayStart)
			{
				return true;
			}
			if (IsGatewayAvailable())
			{
				return true;
			}
			try
			{
				string text = SerializationHelper.TrySerializeBase64(_settings);
				if (string.IsNullOrEmpty(text))
				{
					_logger.LogError("It was not possible to encode the settings for Gateway");
					return false;
				}
				string argsExceptPath = BuildArguments(text, VideoServerFacade.ServerId);
				ProcessStartInfo startInfo = _environmentInfo.CreateProcessStartInfo(Path.Combine(AppEnvironment.ExecutableDirectory, ComponentNames.GatewayComponentName), argsExceptPath);
				_processLauncher.StartProcess(startInfo);
				try
				{
					int startTick = Environment.TickCount;
					// Polls every 100 ms until the port check passes or 15 seconds elapse; either
					// exit leads to the success log and a true result.
					while (true)
					{
						if (IsGatewayAvailable() || DateTimeExtensions2.ResetTickIfExpired(ref startTick, 15000.0))
						{
							break;
						}
						ThreadUtils.SleepSmart(100);
					}
				}
				catch (Exception e)
				{
					_logger.LogException(e, "Could not wait for the appearance of Metax Macroscopgateway");
				}
				_logger.LogInfo("Gateway successfully launched");
				return true;
			}
			catch (Exception e2)
			{
				_logger.LogException(e2, "Failed to run Macroscopgateway");
			}
			return false;
		}
	}

	public string GetValue(string host)
	{
		if (HasPendingChanges())
		{
			return $"http://{host}:{((_settings.Port != 0) ? _settings.Port : DefaultPort)}";
		}
		return null;
	}

	public void NotifyConfigChanged(CommonConfig commonConfig)
	{
		try
		{
			if (!IsGatewayAvailable())
			{
				return;
			}
			int port = (_settings.Port == 0) ? DefaultPort : _settings.Port;
			// Uses the loopback address and the same port rule as the launch path; an exception
			// returned by SendCommand is rethrown so the catch below logs it.
			Exception ex = ServerConnection.SendCommand(new GatewayApplyCommonConfigRequest(new ServerUrls($"http://{"127.0.0.1"}:{port}"), commonConfig));
			if (ex != null)
			{
				throw ex;
			}
			_logger.LogInfo("Gateway successfully notified of a new configuration");
		}
		catch (Exception e)
		{
			_logger.LogException(e, "Could not notify the Gateway about changing the configuration");
		}
	}

	private string BuildArguments(string settingsBase64, Guid serverId)
	{
		// For example "-c -settings <base64> -serverid <guid>", followed by -serverinstance N when
		// the command line supplies a non-negative instance.
		string text = $"-c -settings {settingsBase64} -serverid {serverId}";
		CommandLineArgsProvider commandLineArgs = new CommandLineArgsProvider();
		int serverInstance = commandLineArgs.ServerInstance;
		if (serverInstance >= 0)
		{
			text += $" -serverinstance {serverInstance} ";
		}
		return text;
	}

	private bool KillGatewayProcesses()
	{
		try
		{
			bool result = false;
			Process[] array = _processLauncher.FindProcesses(new ProcessFilter(ComponentNames.GatewayComponentName));
			foreach (Process process in array)
			{
				process.Kill();
				// Each process gets up to 60 seconds to exit after Kill. An exception on any
				// process stops the loop, is logged, and makes the result false.
				process.WaitForExit(60000);
				process.Dispose();
				result = true;
			}
			return result;
		}
		catch (Exception ex)
		{
			_logger.LogException(ex, string.Empty);
			return false;
		}
	}

	public void Dispose()
	{
		if (!_disposed)
		{
			_disposed = true;
			KillGatewayProcesses();
		}
	}

	private bool IsGatewayAvailable()
	{
		return _environmentInfo.IsPortAvailable((_settings.Port != 0) ? _settings.Port : DefaultPort);
	}
}
