/*
 * Gathers the ids of changed channels, user groups and users into three lists carried by a
 * serializable raw event. The lists come either straight from the caller or from a cloud change
 * set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using Gardalor.Config;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    [Guid("D1F6008C-C423-43DF-B6E0-D1F29FAFC443")]
    [GardalorSerializable]
    public class ChannelsAndCredentialsChangedEvent : RawEvent
    {
        public List<Guid> ChangedChannels = new List<Guid>();
        public List<Guid> UserGroups = new List<Guid>();
        public List<Guid> Users = new List<Guid>();

        /// <summary>
        /// The lists are stored by reference, so later edits by the caller show up in this event.
        /// </summary>
        public ChannelsAndCredentialsChangedEvent(List<Guid> changedChannels, List<Guid> userGroups, List<Guid> users)
        {
            this.ChangedChannels = changedChannels;
            this.UserGroups = userGroups;
            this.Users = users;
        }
        public ChannelsAndCredentialsChangedEvent(ClientServer.ChannelsAndCredentials cloudChannelsAndCredentials)
        {
            this.ChangedChannels = cloudChannelsAndCredentials.ChannelsToChange.Select(x => x.Id).ToList();
            this.UserGroups = cloudChannelsAndCredentials.GroupsToChange.Select(x => x.Id).ToList();
            this.Users = cloudChannelsAndCredentials.UsersToChange.Select(x => x.Id).ToList();

            // Deleted group and user ids are appended after the changed ones, so each list mixes
            // both. For example, 2 changed and 1 deleted group give 3 UserGroups ids. Channels get
            // no deletions here.
            this.UserGroups.AddRange(cloudChannelsAndCredentials.GroupsToDelete);
            this.Users.AddRange(cloudChannelsAndCredentials.UsersToDelete);
        }
    }
}
