/*
 * How a channel is picked for a grid cell: automatically, from a window or from a context menu,
 * each with a Description key.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.CodeDom.Compiler;

namespace Gardalor.Config
{
    public enum SelectChannelForCellMode
    {
        [Description("GUI.SelectGridChannels.Auto")]
        Auto = 0,

        [Description("GUI.SelectGridChannels.FromWindow")]
        FromWindow = 1,

        [Description("GUI.SelectGridChannels.FromContextMenu")]
        FromContextMenu = 2
    }
}
