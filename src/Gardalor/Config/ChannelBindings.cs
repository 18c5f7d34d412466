/*
 * Holds per-channel settings: the Guids of the servers a channel is tied to, three lists of user
 * groups barred from live view, archive and configuration, and a list pairing SecMap objects with
 * an integer index. The Forbid methods keep each group list free of duplicate Ids, and every group
 * lookup compares Ids only, never instances. The map queries match by Id when the SecMap Id is
 * non-empty and by equality otherwise, while the map-changing methods use object.Equals. After
 * binary deserialization, OnDeserializedMethod replaces optional lists missing from older data
 * with empty ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Gardalor.Config
{
    [Serializable]
    [GardalorSerializable]
    public class ChannelBindings
    {
        private Guid serverId = Guid.Empty;
        private Guid reservedServerId = Guid.Empty;
        private Guid replicationServerId = Guid.Empty;
        /// <summary>
        /// Guid.Empty means no server is set. Guid is a value type, so optional Guid fields read
        /// from data that lacks them also come back as Guid.Empty.
        /// </summary>
        [OptionalField]
        private Guid _videoAnalyticsServerId = Guid.Empty;
        [OptionalField]
        private Guid _previousServerId = Guid.Empty;

        /// <summary>
        /// The group methods below match entries by Id only, so two UserGroup instances with the
        /// same Id count as one group.
        /// </summary>
        [Obsolete("НЕ ИСПОЛЬЗОВАТЬ, так как сами группы могут быть не актуальными, только id можно сравнивать!")]
        public List<UserGroup> ForbiddenGroupsRT = new List<UserGroup>();
        [Obsolete("НЕ ИСПОЛЬЗОВАТЬ, так как сами группы могут быть не актуальными, только id можно сравнивать!")]
        public List<UserGroup> ForbiddenGroupsArchive = new List<UserGroup>();
        [Obsolete("НЕ ИСПОЛЬЗОВАТЬ, так как сами группы могут быть не актуальными, только id можно сравнивать!")]
        [OptionalField]
        public List<UserGroup> ForbiddenGroupsConfigure = new List<UserGroup>();

        /// <summary>
        /// Each pair links a SecMap to an integer index. The Map methods below read and change this
        /// list.
        /// </summary>
        [OptionalField]
        public List<SecMapPair> MapsList = new List<SecMapPair>();
        [OptionalField]
        public List<CloudArchiveInfo> ArchiveInfoInCloud = new List<CloudArchiveInfo>();

        /// <summary>
        /// No member of this class reads or writes this dictionary; MapsList holds the map pairs.
        /// </summary>
        [Obsolete("Не используйте более данное поле. Dictionary не корректно работает на mono", false)]
        [OptionalField]
        public Dictionary<SecMap, int> Maps;

        public ChannelBindings()
        {
        }

        /// <summary>
        /// Each supplied group goes through the matching Forbid method. A null sequence is skipped,
        /// and a repeated Id keeps only the first group seen: passing groups with Ids A, B, A for
        /// real time leaves two entries.
        /// </summary>
        public ChannelBindings(IEnumerable<UserGroup> forbiddenGroupsRt, IEnumerable<UserGroup> forbiddenGroupsArchive, IEnumerable<UserGroup> forbiddenGroupsConfigure = null)
        {
            if (forbiddenGroupsRt != null)
            {
                foreach (var groupId in forbiddenGroupsRt)
                {
                    ForbidRealTimeForGroup(groupId);
                }
            }

            if (forbiddenGroupsArchive != null)
            {
                foreach (var groupId in forbiddenGroupsArchive)
                {
                    ForbidArchiveForGroup(groupId);
                }
            }

            if (forbiddenGroupsConfigure != null)
            {
                foreach (var groupId in forbiddenGroupsConfigure)
                {
                    ForbidConfigureForGroup(groupId);
                }
            }
        }

        public Guid ServerId
        {
            get { return serverId; }
            set { serverId = value; }
        }

        public Guid ReservedServerId
        {
            get { return reservedServerId; }
            set { reservedServerId = value; }
        }

        public Guid ReplicationServerId
        {
            get { return replicationServerId; }
            set { replicationServerId = value; }
        }
        
        public Guid VideoAnalyticsServerId
        {
            get { return _videoAnalyticsServerId; }
            set { _videoAnalyticsServerId = value; }
        }
        
        public Guid PreviousServerId
        {
            get { return _previousServerId; }
            set { _previousServerId = value; }
        }

        /// <summary>
        /// Deserialization runs no field initializers or constructors, so lists marked
        /// OptionalField come back null when the stored data lacks them. Resetting them to empty
        /// lets the methods below enumerate them without null checks. ForbiddenGroupsRT and
        /// ForbiddenGroupsArchive are not optional and are not checked here.
        /// </summary>
        [OnDeserialized]
        void OnDeserializedMethod(StreamingContext context)
        {
            if (MapsList == null)
            {
                MapsList = new List<SecMapPair>();
            }

            if (ArchiveInfoInCloud == null)
            {
                ArchiveInfoInCloud = new List<CloudArchiveInfo>();
            }
            
            if (ForbiddenGroupsConfigure == null)
            {
                ForbiddenGroupsConfigure = new List<UserGroup>();
            }
        }

        /// <summary>
        /// A SecMap with an empty Id is found by == on the instance, otherwise by Id. The first
        /// match wins, and a missing map throws instead of returning a default index.
        /// </summary>
        public int MapIndexBySecMap(SecMap secMap)
        {
            var map = secMap.Id == Guid.Empty ? MapsList.FirstOrDefault(p => p.secMap == secMap) : MapsList.FirstOrDefault(p => p.secMap.Id == secMap.Id);
            if (map == null)
            {
                throw new Exception("fail get map index by secmap");
            }

            return map.index;
        }

        public bool MapContainsSecMap(SecMap secMap)
        {
            return secMap.Id == Guid.Empty ? MapsList.Any(x => x.secMap == secMap) : MapsList.Any(x => x.secMap.Id == secMap.Id);
        }

        /// <summary>
        /// Matching here uses object.Equals, unlike the Id-based lookups above. Every matching pair
        /// gets the new index, and nothing is added when none matches.
        /// </summary>
        public void MapSetIndexBySecMap(SecMap secMap, int index)
        {
            foreach (var map in MapsList)
            {
                if (object.Equals(map.secMap, secMap))
                {
                    map.index = index;
                }
            }
        }

        /// <summary>
        /// Acts as an upsert: the first pair equal to secMap has its index replaced, otherwise a
        /// new pair is appended. For example, MapAdd(m, 3) then MapAdd(m, 5) leaves one pair for m
        /// with index 5.
        /// </summary>
        public void MapAdd(SecMap secMap, int index)
        {
            foreach (var map in MapsList)
            {
                if (object.Equals(map.secMap, secMap))
                {
                    map.index = index;
                    return;
                }
            }

            MapsList.Add(new SecMapPair(secMap, index));
        }

        /// <summary>
        /// The loop keeps overwriting pairToRemove, so when several pairs match only the last is
        /// removed. Removal waits until after the loop because changing a List during its own
        /// foreach throws.
        /// </summary>
        public void MapRemoveSecMap(SecMap secMap)
        {
            SecMapPair pairToRemove = null;
            foreach (var map in MapsList)
            {
                if (object.Equals(map.secMap, secMap))
                {
                    pairToRemove = map;
                }
            }

            if (pairToRemove != null)
            {
                MapsList.Remove(pairToRemove);
            }
        }

        /// <summary>
        /// Returns a new list in MapsList order, so the caller can change it without touching this
        /// object.
        /// </summary>
        public List<SecMap> MapSecMaps()
        {
            var result = new List<SecMap>();
            foreach (var map in MapsList)
            {
                result.Add(map.secMap);
            }

            return result;
        }

        public List<Guid> GetAllForbiddenRealTimeGroups()
        {
            return ForbiddenGroupsRT.Select(a => a.Id).ToList();
        }

        public bool IsRealTimeForbidden(UserGroup group)
        {
            return ForbiddenGroupsRT.Any(a => a.Id == group.Id);
        }

        /// <summary>
        /// Adding a group whose Id is already present does nothing, so each Id appears at most
        /// once.
        /// </summary>
        public void ForbidRealTimeForGroup(UserGroup group)
        {
            if (ForbiddenGroupsRT.Any(a => a.Id == group.Id))
                return;
            ForbiddenGroupsRT.Add(group);
        }

        /// <summary>
        /// Removes the stored entry with the same Id, which may be a different instance from group;
        /// an unknown Id is ignored.
        /// </summary>
        public void AllowRealTimeForGroup(UserGroup group)
        {
            var foundGroup = ForbiddenGroupsRT.FirstOrDefault(a => a.Id == group.Id);
            if (foundGroup != null)
            {
                ForbiddenGroupsRT.Remove(foundGroup);
            }
        }

        public List<Guid> GetAllForbiddenArchiveGroups()
        {
            return ForbiddenGroupsArchive.Select(a => a.Id).ToList();
        }

        public bool IsArchiveForbidden(UserGroup group)
        {
            return ForbiddenGroupsArchive.Any(a => a.Id == group.Id);
        }

        public void ForbidArchiveForGroup(UserGroup group)
        {
            if (ForbiddenGroupsArchive.Any(a => a.Id == group.Id))
                return;
            ForbiddenGroupsArchive.Add(group);
        }

        public void AllowArchiveForGroup(UserGroup group)
        {
            var foundGroup = ForbiddenGroupsArchive.FirstOrDefault(a => a.Id == group.Id);
            if (foundGroup != null)
            {
                ForbiddenGroupsArchive.Remove(foundGroup);
            }
        }

        public List<Guid> GetAllForbiddenConfigureGroups()
        {
            return ForbiddenGroupsConfigure.Select(a => a.Id).ToList();
        }

        public bool IsConfigureForbidden(UserGroup group)
        {
            return ForbiddenGroupsConfigure.Any(a => a.Id == group.Id);
        }

        public void ForbidConfigureForGroup(UserGroup group)
        {
            if (ForbiddenGroupsConfigure.Any(a => a.Id == group.Id))
                return;
            ForbiddenGroupsConfigure.Add(group);
        }

        public void AllowConfigureForGroup(UserGroup group)
        {
            var foundGroup = ForbiddenGroupsConfigure.FirstOrDefault(a => a.Id == group.Id);
            if (foundGroup != null)
            {
                ForbiddenGroupsConfigure.Remove(foundGroup);
            }
        }

        /// <summary>
        /// Builds a new instance through the three-list constructor, which applies the Id
        /// deduplication again, then copies all five server Ids and a new list of cloud archive
        /// entries. The lists are new, but the UserGroup and CloudArchiveInfo objects in them are
        /// the same references. MapsList is not passed, so the copy starts with an empty map list.
        /// </summary>
        public ChannelBindings GetCopiedChannelBindings()
        {
            var forbiddenRtCopy = ForbiddenGroupsRT.ToList();
            var forbiddenArchiveCopy = ForbiddenGroupsArchive.ToList();
            var forbiddenConfigureCopy = ForbiddenGroupsConfigure.ToList();

            return new ChannelBindings(forbiddenRtCopy, forbiddenArchiveCopy, forbiddenConfigureCopy)
            {
                ServerId = ServerId,
                ReplicationServerId = ReplicationServerId,
                ReservedServerId = ReservedServerId,
                VideoAnalyticsServerId = VideoAnalyticsServerId,
                PreviousServerId = PreviousServerId,
                ArchiveInfoInCloud = ArchiveInfoInCloud.ToList()
            };
        }
    }
}
