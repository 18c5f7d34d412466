/*
 * Kinds of GIS map objects, with Base at 0 as the default.
 */
namespace Gardalor.Gis.Primitives.Models.Objects
{
    public enum ObjectType
    {
        Base   = 0,
        Camera = 1,
        Io     = 2,
        Sensor = 3,
        Relay  = 4
    }
}
