/*
 * The constructor starts a background loop that runs until Stop. On each pass it runs
 * SendArchiveInfoToStorage on a LongRunning task, awaits it, then waits SendIntervalMs (15 s).
 * Each send reads the main-channel archive server info and stamps it with this server's URLs from
 * the single server config. It then pushes that info, with the config's superuser credentials, to
 * the main server through ServerConnection. Stop cancels the shared token, which ends the loop
 * quietly at its next check, task start or delay.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.ConfigProviding.Requests.Server.ArchiveInfo;
using Gardalor.Network;

namespace Gardalor.ConfigProviding
{
	/// <summary>
	/// Класс, опрашивающий архив на предмет информации об архиве, и отправляющий эту информацию на главный сервер
	/// </summary>
	public class ArchiveInfoToStorageSender
	{
		public const int SendIntervalMs = 15000;

		private readonly IArchiveQueryService _archiveReader;
		private readonly ISingleServerConfigReader _singleServerConfigReader;

		private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

		public ArchiveInfoToStorageSender(IArchiveQueryService archiveReader, ISingleServerConfigReader singleServerConfigReader)
		{
			_archiveReader = archiveReader;
			_singleServerConfigReader = singleServerConfigReader;

			// The token here only keeps the loop from starting if it is already cancelled; once
			// running, the loop checks the token itself.
			Task.Run(() => SendArchiveInfoToStorageCycleAsync(), _cancellationTokenSource.Token);
		}

		private async Task SendArchiveInfoToStorageCycleAsync()
		{
			try
			{
				while (!_cancellationTokenSource.IsCancellationRequested)
				{
					Task operation = new Task(SendArchiveInfoToStorage, _cancellationTokenSource.Token, TaskCreationOptions.LongRunning);
					operation.Start();
					// A send that fails is logged inside SendArchiveInfoToStorage and does not end
					// the loop.
					await operation;

					// Cancelling during the wait throws TaskCanceledException, an
					// OperationCanceledException, which the first catch turns into a normal exit.
					await Task.Delay(SendIntervalMs, _cancellationTokenSource.Token);
				}
			}
			catch (OperationCanceledException)
			{
				//Задача предполагает долгую работу. При ее отмене спокойно выходим из цикла
			}
			catch (Exception ex)
			{
				LogHost.LogException(ex, "dfkfddlfldfopdpssdsd");
			}
		}

		public void Stop()
		{
			_cancellationTokenSource.Cancel();
		}

		private void SendArchiveInfoToStorage()
		{
			try
			{
				// Nothing is sent when no info is available or it is null, and the next cycle
				// tries again.
				if (_archiveReader.TryGetServerInfo(true, ArchiveChannelType.Main, out ArchiveServerInfo storageInfo))
				{
					if (storageInfo != null)
					{
						var port = _singleServerConfigReader.GetPortSettings().ServerPort;
						var serverId = _singleServerConfigReader.TryGetServerId();

						// If the config file can't be read, TryGetSingleServerConfig returns null,
						// this line throws, and the catch below logs it.
						var commonConfig = _singleServerConfigReader.TryGetSingleServerConfig().Config;
						var networkProtocol = SessionContext.GetNetworkProtocol();
						var urls = commonConfig.GetServer(serverId).GetServerUrls(networkProtocol);
						var authInfo = new AuthInfo
						{
							UserName = commonConfig.SuperUser,
							Password = commonConfig.SuperPass
						};

						// Two URL sets go out: storageInfo carries this server's configured URLs
						// for the session protocol, and the command's own ServerUrls is built from
						// the HTTP port chosen by GetPortSettings.
						var externalHttpUrl = HttpHelper.BuildHttpUrl(port);
						storageInfo.ServerUrl = urls.LocalUrl;
						storageInfo.ServerUrls = urls;

						var serverUrl = new ClientServer.ServerUrls(externalHttpUrl);
						ServerConnection.SendCommand(new PushArchiveInfoCommand(serverId, storageInfo, serverUrl, authInfo));
					}
				}
			}
			catch (Exception ex)
			{
				LogHost.LogException(ex, "Error when sending archive information to the main server." +
					"Check access to the main server.");
			}
		}

	}
}
