/*
 * Source of a push, either Agent or Camera; None, at 0, is the default.
 */
namespace Gardalor.Config
{
    public enum PushTypes
    {
        None    = 0,
        Agent   = 1,
        Camera  = 2
    }
}
