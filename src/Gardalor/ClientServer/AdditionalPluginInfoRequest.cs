/*
 * Carries a plugin id and a command object of any type to the server as a single-object request.
 * The base always gets Guid.Empty as channel id, so only the plugin id selects the target.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer
{
	[GardalorSerializable]
	[Serializable]
	public class AdditionalPluginInfoRequest : SingleObjectRequest
	{
		[OptionalField]
		private readonly Guid _pluginId;

		[OptionalField]
		private readonly object _cmdObject;

		public Guid PluginId
		{
			get { return _pluginId; }
		}

		public object CmdObject
		{
			get { return _cmdObject; }
		}

		public AdditionalPluginInfoRequest(ServerUrls serverUrls, AuthInfo authInfo, Guid pluginId, object cmdObject)
			: base(serverUrls, Guid.Empty, authInfo)
		{
			_pluginId = pluginId;
			_cmdObject = cmdObject;
		}
	}
}
