/*
 * Enabled state of an I/O point, with None at 0 as the default.
 */
using Gardalor.Core;

namespace Gardalor.Gis.States
{
    public enum IoStatus
    {
        None     = 0,
        Enabled  = 1,
        Disabled = 2
    }
}
