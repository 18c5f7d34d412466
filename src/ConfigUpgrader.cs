/*
 * Migrates a CommonConfig's user permissions in place between two permission models. The upgrade
 * path finds or creates the admins group by its localized name and gives it maximal PTZ priority.
 * It moves every user of any other group that can configure into that group, strips those groups'
 * full config and new camera access, then forbids every bound channel to groups that cannot
 * configure. The reverse path restores configuration flags on junior admin groups, opens all
 * servers, channels, plans and analytic modules to every group, drops PTZ priority to minimal and
 * unblocks all users.
 */
using System.Collections.Generic;
using System.Linq;
using Gardalor.Config;

internal static class ConfigUpgrader
{
    #region Static methods

    public static void UpgradeToVersionWithJuniorAdmins(CommonConfig config)
    {
        // Lookup uses the same localized name that CreateRootUserGroup assigns, so a group created
        // by an earlier run is reused rather than duplicated.
        var rootUserGroup = config.GetGroupByName(Localization.Strings.Configurator.PermissionsEditor.AdminsGroupName);
        if (rootUserGroup == null)
        {
            rootUserGroup = CreateRootUserGroup();
            // Added before the loops so the later Id comparisons and user moves refer to a group
            // that is already part of the config.
            config.AddUserGroup(rootUserGroup);
        }

        rootUserGroup.PtzPriority = PtzPriorityLevel.Maximal;

        // Excluding the admins group by Id keeps its own users from being re-assigned to it and
        // keeps its access flags from being cleared.
        var movableGroups = config.UserGroups.Where(group => group.CanConfigure && group.Id != rootUserGroup.Id);
        foreach (var userGroup in movableGroups)
        {
            // Equals here is the static object.Equals, so a user whose Group is null never matches
            // a non-null group.
            MoveUsersToGroup(config.Users.Where(user => Equals(user.Group, userGroup)), rootUserGroup);
            userGroup.FullConfigAccess = false;
            userGroup.CanAccessNewCamera = false;
        }

        // reset channels permissions for old users
        var noPermissionGroups = config.UserGroups.Where(group => !group.CanConfigure);
        foreach (var userGroup in noPermissionGroups)
        {
            foreach (var channelId in config.ChannelsBindings.Keys)
            {
                config.ForbidChannelToConfigure(channelId, userGroup);
            }
        }
    }

    public static void UpgradeToVersionWithoutJuniorAdmins(CommonConfig config)
    {
        foreach (var userGroup in config.UserGroups)
        {
            if (userGroup.IsJuniorAdmin)
            {
                userGroup.CanModifyCameras = true;
                userGroup.CanRemoveChannels = true;
                userGroup.CanAddCameras = true;
                userGroup.CanConfigureChannels = true;
                userGroup.CanConfigureServers = true;
                userGroup.FullConfigAccess = true;
            }

            // Runs for every group, not only junior admin groups.
            AllowAllServers(config, userGroup);
            AllowAllChannelsConfigurePermission(config, userGroup);
            AllowAllPlans(userGroup);
            AllowAllAnaliticModules(userGroup);

            userGroup.PtzPriority = PtzPriorityLevel.Minimal;
        }

        UnblockAllUsers(config);
    }

    private static void UnblockAllUsers(CommonConfig config)
    {
        foreach (var user in config.Users)
        {
            user.IsBlocked = false;
        }
    }

    private static void AllowAllAnaliticModules(UserGroup userGroup)
    {
        userGroup.ForbiddenAnaliticModules.Clear();
    }

    private static void AllowAllPlans(UserGroup userGroup)
    {
        userGroup.ForbiddenPlans.Clear();
    }

    private static void AllowAllChannelsConfigurePermission(CommonConfig config, UserGroup userGroup)
    {
        foreach (var channelId in config.ChannelsBindings.Keys)
        {
            config.AllowChannelToConfigure(channelId, userGroup);
        }
    }

    private static void AllowAllServers(CommonConfig config, UserGroup userGroup)
    {
        foreach (var server in config.Servers)
        {
            config.AllowServer(userGroup.Id, server.Id);
        }
    }

    private static void MoveUsersToGroup(IEnumerable<User> users, UserGroup rootUserGroup)
    {
        foreach (var user in users)
        {
            user.Group = rootUserGroup;
        }
    }

    private static UserGroup CreateRootUserGroup()
    {
        var rootUserGroup = new UserGroup { Name = Localization.Strings.Configurator.PermissionsEditor.AdminsGroupName };
        rootUserGroup.GrantRootPermissions();
        return rootUserGroup;
    }

    #endregion
}
