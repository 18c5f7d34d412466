/*
 * Declares serializable request payloads for management calls, each carrying the login, password
 * and server URL from the shared RequestData base. ChannelsAndCredentials batches channel, group
 * and user creations, deletions and changes, together with two maps from Guid to Guid lists.
 * CloudChannelsActions carries scenario actions for one channel and writes them into a
 * configuration copy.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceProcess;
using Gardalor.Config;
using Gardalor.Scenario;

namespace Gardalor.ClientServer
{
    [Serializable]
    [GardalorSerializable]
    public class RequestData
    {
        public string Login;
        public string Password;      
        public string ServerUrl;
    }

    [Serializable]
    [GardalorSerializable]
    public class ChannelsAndCredentials : RequestData
    {
        /// <summary>
        /// OptionalField lets serialized data that lacks these members still deserialize under the
        /// standard .NET serializers.
        /// </summary>
        [OptionalField] public List<SecChannel> ChannelsToCreate = new List<SecChannel>();
        [OptionalField] public List<Guid> ChannelsToDelete = new List<Guid>();
        [OptionalField] public List<SecChannel> ChannelsToChange = new List<SecChannel>();
        [OptionalField] public List<Guid> GroupsToDelete = new List<Guid>();
        [OptionalField] public List<UserGroup> GroupsToCreate = new List<UserGroup>();
        [OptionalField] public List<UserGroup> GroupsToChange = new List<UserGroup>();
        [OptionalField] public List<User> UsersToCreate = new List<User>();
        [OptionalField] public List<Guid> UsersToDelete = new List<Guid>();
        [OptionalField] public List<User> UsersToChange = new List<User>();
        [OptionalField] public Dictionary<Guid, List<Guid>> GroupsAndAllowedChannels = new Dictionary<Guid, List<Guid>>();
        [OptionalField] public Dictionary<Guid, List<Guid>> GroupsAndForbiddenArchiveChannels = new Dictionary<Guid, List<Guid>>();
        public List<Guid> ReallyChangedGroups = new List<Guid>();
        public List<Guid> ReallyChangedUsers = new List<Guid>();
    }

    [Serializable]
    [GardalorSerializable]
    public class CloudChannelsActions : RequestData
    {
        /// <summary>
        /// Looks up the channel with id ChannelId in the given configuration copy and replaces its
        /// EventHandlers with this object's Actions dictionary, leaving the other channels as they
        /// were.
        /// </summary>
        public void ApplyToCommonConfig(CommonConfig cmnConfCopy, IMcLogger logger)
        {
            cmnConfCopy.ChannelsConfig.GetChannel(ChannelId).EventHandlers = Actions;
        }

        public Guid ChannelId;
        public Dictionary<Guid, List<ScenarioAction>> Actions = new Dictionary<Guid, List<ScenarioAction>>();
    }
}
