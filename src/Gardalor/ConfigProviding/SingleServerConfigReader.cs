/*
 * Reads this server's local settings from four CycledFileKeeper files: common config, server id,
 * server settings and action configuration. The Try methods log and return null or Guid.Empty on a
 * failed read instead of throwing. GetPortSettings chooses ports in order from this server's entry
 * in the common config, then the ServerPort from server settings, then HttpHelper defaults.
 * TryGetServerSettings remembers its last successful result for GetCachedServerSettings.
 */
using System;
using Gardalor.Config;
using Gardalor.Config.ConfigProviding;
using Gardalor.ConfigProviding;
using Gardalor.Util;

namespace Gardalor.ConfigProviding
{
	/// <summary>
	/// Класс предназначен для чтения данных об описании сервера для Single версии.
	/// </summary>
	public class SingleServerConfigReader : IService, ISingleServerConfigReader, IServerSettingsCache
	{
		private readonly CycledFileKeeper<CommonConfig> _commonConfigKeeper;
		private readonly CycledFileKeeper<string> _serverIdKeeper;

		private readonly CycledFileKeeper<ServerSettings> _serverSettingsKeeper;
		private readonly CycledFileKeeper<ActionConfig> _actionConfigKeeper;

		/// <summary>
		/// Null until TryGetServerSettings first succeeds; a later failed read keeps the previous
		/// value.
		/// </summary>
		private ServerSettings _lastReadServerSettings;

		private readonly IMcLogger _logger = LogHost.GetLogger2("ConfigStorage_Server");

		public SingleServerConfigReader()
		{
			_commonConfigKeeper = new CycledFileKeeper<CommonConfig>(MacroscopPaths.SingleServerConfFilePath,
				_logger, false, false);
			_serverIdKeeper = new CycledFileKeeper<string>(MacroscopPaths.ServerIdFilePath, _logger, false,
				true);
			_serverSettingsKeeper =
				new CycledFileKeeper<ServerSettings>(MacroscopPaths.ServerConfFilePath, _logger, false, false);
			_actionConfigKeeper =
				new CycledFileKeeper<ActionConfig>(MacroscopPaths.ActionConfFilePath, _logger, false, false);
		}

		public SingleServerConfig TryGetSingleServerConfig()
		{
			if (_commonConfigKeeper.TryGetData(out CommonConfig config))
			{
				return new SingleServerConfig(config);
			}

			_logger.LogInfo("SingleServerConfigReader Could not read the server configuration file");
			return null;
		}

		public Guid TryGetServerId()
		{
			if (_serverIdKeeper.TryGetData(out string stringSingleServerId))
			{
				// new Guid(string) throws FormatException if the file text is not a GUID, so only
				// a failed read yields Guid.Empty.
				return new Guid(stringSingleServerId);
			}
			_logger.LogInfo("SingleServerConfigReader Could not read the server ID");
			return Guid.Empty;
		}

		public ServerSettings TryGetServerSettings()
		{
			if (_serverSettingsKeeper.TryGetData(out ServerSettings config))
			{
				_lastReadServerSettings = config;
				return config;
			}

			_logger.LogInfo("SingleServerConfigReader Could not read the server configuration file");
			return null;
		}

		public ServerEndpoint GetPortSettings()
		{
			var defaultPorts = new ServerEndpoint(HttpHelper.DefaultPort, HttpHelper.SecurePort);
			var singleConfigReader = TryGetSingleServerConfig();
			// The variable holds a SingleServerConfig; when it is missing, ports come from the
			// server settings file instead.
			if (singleConfigReader == null)
			{
				var config = TryGetServerSettings();

				if (config == null)
				{
					return defaultPorts;
				}
				else
				{
					// Only the HTTP port comes from settings; for example ServerPort 8080 gives
					// (8080, HttpHelper.SecurePort).
					return new ServerEndpoint(config.ServerPort,
						HttpHelper.SecurePort);
				}
			}
			else
			{
				var serverId = TryGetServerId();
				var server = singleConfigReader.Config.GetServer(serverId);

				// A missing server entry falls back to the defaults, not to the server settings
				// file.
				if (server == null)
				{
					return defaultPorts;
				}

				return new ServerEndpoint(
					server.Port,
					server.SslPort
				);
			}
		}

		public bool TryGetActionConfig(out ActionConfig actionConfig)
		{
			return _actionConfigKeeper.TryGetData(out actionConfig);
		}

		/// <summary>
		/// Returns the cached object without touching disk.
		/// </summary>
		public ServerSettings GetCachedServerSettings()
		{
			return _lastReadServerSettings;
		}
	}
}
