/*
 * Two config modes starting at 1, so a default 0 names neither.
 */
namespace Gardalor.Config
{
    public enum MdConfigModes
    {
        Basic  = 0x0001,
        Expert = 0x0002
    }
}
