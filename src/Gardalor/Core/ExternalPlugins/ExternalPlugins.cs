/*
 * App-type and OS conditions, each with Any at 0 as the default.
 */
namespace Gardalor.Core.ExternalPlugins
{
    enum AppTypeCondition
    {
        Any = 0,
        Client = 1,
        Server = 2
    }

    enum OsTypeCondition
    {
        Any = 0,
        Windows = 1,
        Linux = 2
    }
}
