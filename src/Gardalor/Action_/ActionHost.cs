using System;
using System.Collections.Generic;
using Gardalor.Config;

namespace Gardalor.Action_
{
    /// <summary>
    /// What an action running for one channel is offered by the server: the common configuration it
    /// was built from, and a way to ask plugins. Plugin commands go through the server's analyst
    /// plugin command sender, which PluginHostFactory.InjectDependencies hands on as PluginCommandSender.
    /// </summary>
    public class ActionHost : IActionHost
    {
        /// <summary>
        /// The server's sender of analyst plugin commands; while none is set, plugin commands get no
        /// answer (null).
        /// </summary>
        public static IAnalystPluginCommandSender PluginCommandSender { get; set; }

        public ActionHost(Guid channelId, CommonConfig commonConfig)
        {
            ChannelId = channelId;
            CommonConfig = commonConfig;
        }

        public Guid ChannelId { get; }

        public CommonConfig CommonConfig { get; }

        public Dictionary<Guid, object> SendCommandToPlugin(Guid pluginId, List<Guid> channelIds, object command)
        {
            IAnalystPluginCommandSender sender = PluginCommandSender;
            if (sender == null || channelIds == null)
                return null;

            var answers = new Dictionary<Guid, object>();
            foreach (Guid channelId in channelIds)
            {
                answers[channelId] = sender.SendCommand(channelId, pluginId, command);
            }
            return answers;
        }
    }
}
