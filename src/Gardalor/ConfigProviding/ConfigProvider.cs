/*
 * Implements ISingleUserConfigProvider by forwarding every call to one
 * ConfigProviderRequestSender. That sender is created in the constructor from the same URLs and
 * credentials. Results and exceptions come straight from the sender. Only GetNonExistedPlans adds
 * a local check before any request.
 */
using System;
using System.Collections.Generic;
using Gardalor.ClientServer;
using Gardalor.ClientServer.Videowall;
using Gardalor.Config;
using Gardalor.Config.ConfigHash;
using Gardalor.ConfigProviding.Requests;

namespace Gardalor.ConfigProviding
{
	/// <summary>
	/// Предоставляет интерфейс получения конфигов (главный сервер, серверы, пользователи, каналы нервера).
	/// </summary>
	public class ConfigProvider : ISingleUserConfigProvider
	{
		private readonly ConfigProviderRequestSender _configProviderRequestSender;

		/// <summary>
		/// Kept as protected fields so derived classes can reach the same endpoint and credentials
		/// that were given to the sender.
		/// </summary>
		protected readonly ServerUrls ServerUrls;
		protected readonly AuthInfo AuthInfo;

		public ConfigProvider(ServerUrls serverUrls, AuthInfo authInfo)
		{
			this.ServerUrls = serverUrls;
			this.AuthInfo = authInfo;
			_configProviderRequestSender = new ConfigProviderRequestSender(serverUrls, authInfo);
		}

		public SingleUserConfigHash GetSingleUserConfigHash()
		{
			return _configProviderRequestSender.GetSingleUserConfigHash();
		}

		/// <summary>
		/// Callers that omit priority request the config at Low priority.
		/// </summary>
		public CommonConfig GetSingleUserConfig(ClientsConfigPriority priority = ClientsConfigPriority.Low)
		{
			return _configProviderRequestSender.GetSingleUserConfig(priority);
		}

		public void SaveVideowallConfig(VideowallConfig newVideowallConfig)
		{
			_configProviderRequestSender.SaveVideowallConfig(newVideowallConfig);
		}

		public byte[] GetPlan(Guid planId)
		{
			return _configProviderRequestSender.GetPlan(planId);
		}

		public List<Guid> GetNonExistedPlans(List<Guid> checkedPlanIds)
		{
			// A null list is rejected here with ConfigProviderNullableException rather than being
			// passed on to the request sender.
			if (checkedPlanIds == null)
			{
				throw new ConfigProviderNullableException("checkedPlanIds");
			}

			return _configProviderRequestSender.GetNonExistedPlans(checkedPlanIds);
		}

		public VideowallConfig GetVideowallConfig()
		{
			return _configProviderRequestSender.GetVideowallConfig();
		}

		public ServerLocation GetStorageLocation(bool logOriginalException = true)
		{
			// The flag is passed through unchanged; it is not used in this class.
			return _configProviderRequestSender.GetStorageLocation(logOriginalException);
		}

		public Guid GetStorageId()
		{
			return _configProviderRequestSender.GetStorageId();
		}

		public Guid GetServerId(ServerUrls serverUrls)
		{
			return _configProviderRequestSender.GetServerId(serverUrls);
		}

		public void ChangeUserPassword(AuthInfo oldAuthInfo, string newPassword)
		{
			_configProviderRequestSender.ChangeUserPassword(oldAuthInfo, newPassword);
		}
	}
}
