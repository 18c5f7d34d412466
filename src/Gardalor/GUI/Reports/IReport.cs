using System;

namespace Gardalor.GUI.Reports
{
    /// <summary>
    /// A report the server offers; PluginId names the plugin the report belongs to.
    /// </summary>
    public interface IReport : IService
    {
        Guid PluginId { get; }
    }
}
