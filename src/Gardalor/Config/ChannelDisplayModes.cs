/*
 * How a channel image fits its area; Auto, at 0, is the default.
 */
namespace Gardalor.Config
{
    public enum ChannelDisplayModes
    {
        Auto    = 0,
        Fill    = 1,
        Uniform = 2,
    }
}
