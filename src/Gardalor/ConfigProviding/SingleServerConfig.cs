using System;
using Gardalor.Config;

namespace Gardalor.ConfigProviding
{
	/// <summary>
	/// Объект, передаваемый при получения конфига для Single версии.
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	public class SingleServerConfig
	{
		public readonly CommonConfig Config;

		/// <summary>
		/// The reader builds one only after the config file was read.
		/// </summary>
		public SingleServerConfig(CommonConfig config)
		{
			Config = config;
		}
	}
}
