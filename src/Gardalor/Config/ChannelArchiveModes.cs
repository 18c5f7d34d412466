/*
 * Archive recording modes; no member is 0, so a value left at its default names none of them.
 */
namespace Gardalor.Config
{
    public enum ChannelArchiveModes
    {
        MDandManual = 1,
        AlwaysOn    = 2,
        OnlyManual  = 3,
        BySchedule  = 4,
    }
}
