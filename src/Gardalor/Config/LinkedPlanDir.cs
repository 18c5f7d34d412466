/*
 * Direction of a plan link, held in a byte; From is 0 and the default.
 */
namespace Gardalor.Config
{
    public enum LinkedPlanDir : byte
    {
        From,
        To,
        Unknown,
    }
}
