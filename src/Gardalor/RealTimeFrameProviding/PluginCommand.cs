using System;
using System.Collections.Generic;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Команда плагину видеоканала: идентификатор плагина и сериализованная команда для него.
    /// </summary>
    [GardalorSerializable]
    [Serializable]
    public class PluginCommand : ChannelCommand
    {
        public PluginCommand(Guid pluginId, List<Guid> channelIds, byte[] commandData)
            : base(channelIds)
        {
            PluginId = pluginId;
            CommandData = commandData;
        }

        /// <summary>
        /// Плагин, которому адресована команда.
        /// </summary>
        public Guid PluginId { get; private set; }

        /// <summary>
        /// Сериализованная команда плагина.
        /// </summary>
        public byte[] CommandData { get; private set; }
    }
}
