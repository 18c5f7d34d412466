/*
 * PTZ priority levels as comparable ints with Description keys. They run from Minimal 0 to Maximal
 * 40 in steps of 10, so Medium (20) > Low (10).
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.CodeDom.Compiler;

namespace Gardalor.Config
{
    public enum PtzPriorityLevel
    {
        [Description("Configurator.PermissionsEditor.PtzPriority.Technical")]
        Technical = -1,

        [Description("Configurator.PermissionsEditor.PtzPriority.Minimal")]
        Minimal = 0,

        [Description("Configurator.PermissionsEditor.PtzPriority.Low")]
        Low = 10,

        [Description("Configurator.PermissionsEditor.PtzPriority.Medium")]
        Medium = 20,

        [Description("Configurator.PermissionsEditor.PtzPriority.High")]
        High = 30,

        [Description("Configurator.PermissionsEditor.PtzPriority.Maximal")]
        Maximal = 40
    }
}
