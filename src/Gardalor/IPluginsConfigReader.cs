using System;

namespace Gardalor
{
    /// <summary>
    /// Reads plugins' settings from the configuration.
    /// </summary>
    public interface IPluginsConfigReader
    {
        bool ConfigExists { get; }

        /// <summary>
        /// The plugin's settings that apply to every channel; null if none are saved.
        /// </summary>
        object FindGeneralPluginSettings(Guid pluginId);
    }
}
