/*
 * Counts user groups, plus users split into external users, exposed as ActiveDirectoryUsersCount,
 * and internal users. For example, 10 users with 3 marked IsExternal give 3 and 7.
 */
using System;
using System.Linq;
using Gardalor.Config;

namespace Gardalor.Telemetry.Models
{
    [Serializable]
    [GardalorSerializable]
    internal class UsersAndGroupsInfo
    {
        public int InternalUsersCount { get; }
        public int ActiveDirectoryUsersCount { get; }
        public int GroupsCount { get; }

        public UsersAndGroupsInfo(CommonConfig config)
        {
            var userGroups = config.UserGroups;
            // Materialized once, so the total and the external count come from the same
            // enumeration.
            var users = config.Users.ToList();

            GroupsCount = userGroups.Count();

            var usersCount = users.Count;

            ActiveDirectoryUsersCount = users.Count(user => user.IsExternal);
            // Internal users are derived as all users minus external ones, so the two counts
            // always add up to the total.
            InternalUsersCount = usersCount - ActiveDirectoryUsersCount;
        }
    }
}
