/*
 * Names the configurator's configuration stages, ending with a None member.
 */
namespace Configurator
{
    public enum ConfigStages
    {
        Channels,
        Servers,
        UsersNGroups,
        Plans,
        Gis,
        Profiles,
        Automation,
        VideoAnalytics,
        None
    }
}
