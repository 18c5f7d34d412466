/*
 * Gives the collector the server ids from the common config and fetches camera stream information
 * for each server. A fetch first asks the server whether stream statistics are supported, then
 * sends an authenticated streams request. Every failure path returns an empty list instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ClientServer.ClientLib;
using Gardalor.Config;
using Gardalor.DynamicDataCollecting;

public class CameraStreamsReceiver : IDynamicDataReceiver<List<CameraStreamsInfo>>
{
	private readonly ICommonConfigReader _commonConfigReader;
	private readonly Guid _observerId;

	public CameraStreamsReceiver(Guid observerId, ICommonConfigReader commonConfigReader)
	{
		_observerId = observerId;
		_commonConfigReader = commonConfigReader;
	}

	#region Properties

	/// <summary>
	/// Rebuilt from the config on each read; empty when no config exists.
	/// </summary>
	public List<Guid> Sources
	{
		get
		{
			var serverIds = new List<Guid>();
			if (!_commonConfigReader.ConfigExists)
			{
				return serverIds;
			}

			var commonConfig = _commonConfigReader.GetCommonConfig();
			serverIds.AddRange(commonConfig.Servers.Select(secServer => secServer.Id));
			return serverIds;
		}
	}

	#endregion

	#region Public Methods

	public List<CameraStreamsInfo> ReceiveData(Guid sourceId)
	{
		try
		{
			if (!_commonConfigReader.ConfigExists)
			{
				return new List<CameraStreamsInfo>();
			}

			var commonConfig = _commonConfigReader.GetCommonConfig();
			var servers = commonConfig.Servers;

			// A source id that matches no configured server gives an empty result.
			var foundedServer = servers.FirstOrDefault(secServer => secServer.Id == sourceId);

			if (foundedServer == null)
			{
				return new List<CameraStreamsInfo>();
			}

			// This capability request is sent before the streams request, and each is given a 15
			// 000 ms timeout.
			var isSupported = IsStreamStatisticSupportedOnServer(foundedServer, _observerId);

			if (!isSupported)
			{
				return new List<CameraStreamsInfo>();
			}

			var authInfo = AuthInfo.GetCurrent();
			var serverAddress = GetOptimizedServerUrl(foundedServer, _observerId);
			const int timeout = 1000 * 15;
			var request = new CameraStreamsInfoRequest(new ServerUrls(serverAddress), authInfo) { TimeoutMs = timeout };

			using (var dispatcher = new ServerConnection(request))
			{
				var statisticsResponse = dispatcher.ReceiveObject() as CameraStreamsInfoRequestResponse;
				if (statisticsResponse == null)
				{
					return new List<CameraStreamsInfo>();
				}

				return statisticsResponse.ChannelsStreamsInfo;

			}
		}
		catch (ServerConnectionException ex)
		{
			// Connection failures are logged apart from other exceptions; both cases return an
			// empty list.
			LogHost.LogMessage("Нет доступа к серверу " + ex);
			return new List<CameraStreamsInfo>();
		}
		catch (Exception ex)
		{
			LogHost.LogException(ex, "Получение инфы о потоках камеры.");
			return new List<CameraStreamsInfo>();
		}
	}

	#endregion

	#region Private Methods

	private static Boolean IsStreamStatisticSupportedOnServer(SecServer foundedServer, Guid observerId)
	{
		try
		{
			var timeout = 1000 * 15;
			var infoReq = new ServerInfoRequest(new ServerUrls(GetOptimizedServerUrl(foundedServer, observerId))) { TimeoutMs = timeout };

			var serverInfoEx = ServerConnection.SendRequest(infoReq) as ServerInfoEx;

			// A null response, or one that is not ServerInfoEx, counts as unsupported, as does any
			// exception.
			return serverInfoEx != null && serverInfoEx.IsStreamStatisticSupported;
		}
		catch (Exception)
		{
			return false;
		}
	}

	private static String GetOptimizedServerUrl(SecServer serverToConnect, Guid observerId)
	{
		// When the server's id equals the observer id, the server is reached at the loopback
		// address on its configured port rather than at its configured IP.
		return serverToConnect.Id == observerId
			? HttpHelper.BuildUrl("127.0.0.1", serverToConnect.Port)
			: HttpHelper.BuildUrl(serverToConnect.Ip, serverToConnect.Port);
	}

	#endregion
}
