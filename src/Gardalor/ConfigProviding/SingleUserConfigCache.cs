/*
 * Stores per-user CommonConfig snapshots as binary-serialized files in ConfigsPath, named
 * "{configId}-{userId}.Config". GetConfig throws ConfigProviderException with an empty message
 * when the file is absent.
 */
using System;
using System.IO;
using System.Linq;
using Gardalor.Config;

namespace Gardalor.ConfigProviding
{
	public class SingleUserConfigCache : ISingleUserConfigCache
	{
		private const string FileExtension = "Config";

		public CommonConfig GetConfig(Guid configId, Guid userId)
		{
			var filePath = Path.Combine(MacroscopPaths.ConfigsPath, string.Format("{0}-{1}.{2}", configId, userId, FileExtension));
			if (!File.Exists(filePath))
			{
				throw new ClientServer.ConfigProviderException(string.Empty);
			}

			using (var fileStream = new FileStream(filePath, FileMode.Open))
			using (var resultStream = new MemoryStream())
			{
				fileStream.CopyTo(resultStream);
				return BinarySerializer.Deserialize<CommonConfig>(resultStream.ToArray());
			}
		}

		public void SaveConfig(CommonConfig config)
		{
			// The user id comes from the first user, so the config needs at least one user; First
			// throws on an empty list. FileMode.Create below overwrites any existing file.
			var userId = config.Users.First().Id;
			var filePath = Path.Combine(MacroscopPaths.ConfigsPath, string.Format("{0}-{1}.{2}", config.Id, userId, FileExtension));
			var bytes = BinarySerializer.Serialize(config);
			using (var fileStream = new FileStream(filePath, FileMode.Create))
			{
				fileStream.Write(bytes, 0, bytes.Length);
			}
		}
	}
}
