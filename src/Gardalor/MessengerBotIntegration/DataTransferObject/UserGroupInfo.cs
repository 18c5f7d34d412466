/*
 * Permissions of one user group: a set of Can flags, a Ptz priority level, and lists of forbidden
 * realtime channels, archive channels, analytic modules and plans, all given as Guids.
 */
using System;
using System.Collections.Generic;

namespace Gardalor.MessengerBotIntegration.DataTransferObject
{
    [Serializable]
    [GardalorSerializable]
    public class UserGroupInfo
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public bool CanReceiveSound { get; set; }

        public bool CanUseArchiveExport { get; set; }

        public bool CanExportVideoToAvi { get; set; }

        public bool CanCreateViews { get; set; }

        public bool CanAccessArchiveMarks { get; set; }

        public bool CanAccessReports { get; set; }

        public bool CanChangeChannelMode { get; set; }

        public bool CanManageRec { get; set; }

        public bool CanPtz { get; set; }

        public bool CanTransmitSound { get; set; }

        public bool CanAccessUnifiedLog { get; set; }

        /// <summary>
        /// This flag is separate from CanAccessUnifiedLog, and nothing here enforces that one
        /// implies the other.
        /// </summary>
        public bool CanAccessToAllUsersInUnifiedLog { get; set; }

        public bool CanAccessSearch { get; set; }

        public bool CanConfigureVideowall { get; set; }

        public bool CanBrowsingVideowall { get; set; }

        public bool CanAccessPlans { get; set; }

        public bool CanConfigure { get; set; }

        public bool CanAccessEditingAnalystPluginsInClient { get; set; }

        public int PtzPriorityLevel { get; set; }

        /// <summary>
        /// The two channel lists are IEnumerable, so they may be lazy and evaluated again on each
        /// enumeration, while the module and plan lists are List instances that callers can modify
        /// in place.
        /// </summary>
        public IEnumerable<Guid> ForbiddenRealtimeChannels { get; set; }

        public IEnumerable<Guid> ForbiddenArchiveChannels { get; set; }

        public List<Guid> ForbiddenAnaliticModules { get; set; }

        public List<Guid> ForbiddenPlans { get; set; }
    }
}
