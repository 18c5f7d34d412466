/*
 * Keeps a tree of security objects, each holding child objects and channels, plus two flat indexes
 * from Id to object and from Id to channel so lookups need no tree walk. The object index holds
 * every descendant plus the root, and the channel index holds every channel. The add and remove
 * methods update the tree and both indexes together, and IsValid checks that they still agree by
 * rebuilding the indexes from the tree. Whole subtrees move in through a temporary ChannelsConfig
 * built by ExtractChannelsConfig and merged by AddChannelsConfig, which gives colliding incoming
 * Ids new Guids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Gardalor;

namespace Gardalor.Config
{
    /// <summary>
    /// Thrown for duplicate channels or security objects. The protected constructor lets the
    /// exception pass through binary serialization.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ChannelsConfigException : CommonConfigException
    {
        public ChannelsConfigException() {}
        public ChannelsConfigException(string message) : base(message) {}
        public ChannelsConfigException(string message, Exception inner) : base( message, inner) {}
        protected ChannelsConfigException(SerializationInfo info, StreamingContext context) : base(info, context) {}
    }

    [Serializable]
    [GardalorSerializable]
    public class ChannelsConfig : ILogFormatter
    {

        public SecObject RootSecObject
        {
            get { return rootSecObject; }
            set { rootSecObject = value; }
        }

        /// <summary>
        /// The root is an ordinary SecObject kept in secObjects like any other, and SecObjectsCount
        /// leaves it out.
        /// </summary>
        private SecObject rootSecObject = new SecObject();

        /// <summary>
        /// Both indexes must mirror the tree under rootSecObject, keyed by each entry's Id at the
        /// time it was inserted.
        /// </summary>
        internal Dictionary<Guid, SecObject> secObjects = new Dictionary<Guid, SecObject>();
        internal Dictionary<Guid, SecChannel> secChannels = new Dictionary<Guid, SecChannel>();

        public ChannelsConfig()
        {
            secObjects.Add(rootSecObject.Id, rootSecObject);
        }

        /// <summary>
        /// TraverseTree indexes only descendants, so the root is added afterwards. Duplicate Ids in
        /// the tree, including a descendant sharing the root's Id, make Dictionary.Add throw
        /// ArgumentException.
        /// </summary>
        public ChannelsConfig(SecObject rootSecObject)
        {
            this.rootSecObject = rootSecObject;
            TraverseTree(this.rootSecObject, out secObjects, out secChannels);
            secObjects.Add(this.rootSecObject.Id, this.rootSecObject);
        }

        /// <summary>
        /// Yields lazily from the live index, root included; adding or removing objects while
        /// enumerating throws InvalidOperationException.
        /// </summary>
        public IEnumerable<SecObject> SecObjects
        {
            get
            {
                foreach (var item in secObjects.Values)
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Subtracts one for the root, so a config holding only the root reports zero.
        /// </summary>
        public int SecObjectsCount
        {
            get
            {
                return secObjects.Count - 1;
            }
        }

        public IEnumerable<SecChannel> SecChannels
        {
            get
            {
                foreach (var item in secChannels.Values)
                {
                    yield return item;
                }
            }
        }

        public int SecChannelsCount
        {
            get
            {
                return secChannels.Count;
            }
        }

        /// <summary>
        /// Walks breadth first from rootSecObj, collecting every descendant object and the channels
        /// of rootSecObj and all its descendants. rootSecObj itself is left out of secObjects, so
        /// callers add it. A repeated Id throws ArgumentException, and so does an object reached
        /// twice.
        /// </summary>
        public static void TraverseTree(SecObject rootSecObj, out Dictionary<Guid, SecObject> secObjects, out Dictionary<Guid, SecChannel> secChannels)
        {
            secObjects = new Dictionary<Guid, SecObject>();
            secChannels = new Dictionary<Guid, SecChannel>();

            Queue<SecObject> queue = new Queue<SecObject>();
            queue.Enqueue(rootSecObj);

            while (queue.Count > 0)
            {
                SecObject secObj = queue.Dequeue();
                foreach (SecObject item in secObj.childObjects)
                {
                    queue.Enqueue(item);
                    secObjects.Add(item.Id, item);
                }
                foreach (SecChannel item in secObj.channels)
                {
                    secChannels.Add(item.Id, item);
                }
            }
        }

        /// <summary>
        /// Rebuilds both indexes from the tree and compares them with the stored ones. Intersect
        /// keeps pairs equal in both key and value, so a common count equal to both sizes means
        /// identical contents: a stored index of 5 entries against a rebuilt one of 6 gives at most
        /// 5 common pairs and fails. Any exception, such as a duplicate Id during the walk, is
        /// logged and reported as false.
        /// </summary>
        public bool IsValid
        {
            get
            {
                try
                {
                    Dictionary<Guid, SecObject> secObjectsTmp;
                    Dictionary<Guid, SecChannel> secChannelsTmp;

                    TraverseTree(rootSecObject, out secObjectsTmp, out secChannelsTmp);
                    secObjectsTmp.Add(rootSecObject.Id, rootSecObject);
                    int count = 0;

                    foreach (KeyValuePair<Guid, SecObject> item in secObjects.Intersect(secObjectsTmp))
                    {
                        count++;
                    }

                    if (count != secObjects.Count || count != secObjectsTmp.Count)
                    {
                        this.LogError("Mind of security objects in the configuration.");
                        return false;
                    }

                    count = 0;

                    foreach (KeyValuePair<Guid, SecChannel> item in secChannels.Intersect(secChannelsTmp))
                    {
                        count++;
                    }

                    if (count != secChannels.Count || count != secChannelsTmp.Count)
                    {
                        this.LogError("Channel inconsistencies in configuration.");
                        return false;
                    }

                    var uids = new Dictionary<Guid, int>();
                    foreach (var secObj in secObjects.Values)
                    {
                        if (!uids.ContainsKey(secObj.Id))
                        {
                            uids.Add(secObj.Id, 0);
                        }
                        else
                        {
                            uids[secObj.Id]++;
                            if (uids[secObj.Id] > 1)
                            {
                                this.LogError("Changing the configuration channels.");
                                return false;
                            }
                        }
                    }

                    return true;
                }
                catch (Exception e)
                {
                    this.LogException(e, "Channel configuration integrity error.");
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns null for an unknown Id instead of throwing.
        /// </summary>
        public SecChannel GetChannel(Guid channelId)
        {
            if (secChannels.ContainsKey(channelId))
            {
                return secChannels[channelId];
            }
            return null;
        }

        public SecObject GetSecObject(Guid objId)
        {
            if (secObjects.ContainsKey(objId))
            {
                return secObjects[objId];
            }
            return null;
        }

        /// <summary>
        /// Round-trips this instance through BinarySerializer, which includes both internal
        /// indexes.
        /// </summary>
        public ChannelsConfig GetDeepCopy()
        {
            return BinarySerializer.SerializeDeserialize<ChannelsConfig>(this);
        }

        /// <summary>
        /// A given parent must already be indexed, and a null parent means the root. The channel is
        /// added to both the parent's list and the index so they stay in step.
        /// </summary>
        public void AddChannel(SecObject parSecObj, SecChannel ch)
        {
            if (parSecObj != null)
            {
                if (!secObjects.ContainsKey(parSecObj.Id))
                {
                    throw new GardalorException("The not existing parent security object is given.");
                }
            }

            if (secChannels.ContainsKey(ch.Id))
            {
                throw new ChannelsConfigException("Such a channel already exists.");
            }

            if (parSecObj == null)
            {
                parSecObj = rootSecObject;
            }

            parSecObj.channels.Add(ch);
            secChannels.Add(ch.Id, ch);
        }

        /// <summary>
        /// Only secObj itself is indexed, which is why it may not have children or channels:
        /// anything below it would sit in the tree with no index entries and make IsValid fail.
        /// AddSecObject takes objects that have contents.
        /// </summary>
        public void AddSingleSecObject(SecObject parSecObj, SecObject secObj)
        {
            if (parSecObj != null)
            {
                if (!secObjects.ContainsKey(parSecObj.Id))
                {
                    throw new GardalorException("The not existing parent security object is given.");
                }
            }
            if (secObjects.ContainsKey(secObj.Id))
            {
                throw new ChannelsConfigException("This security object already exists.");
            }

            if (secObj.childObjects.Count > 0 || secObj.channels.Count > 0)
            {
                throw new GardalorException("The added security object has subsidiaries.");
            }
            if (parSecObj == null)
            {
                parSecObj = rootSecObject;
            }

            parSecObj.childObjects.Add(secObj);
            secObjects.Add(secObj.Id, secObj);
        }

        public bool HasSecObject(Guid secObjectId)
        {
            return secObjects.ContainsKey(secObjectId);
        }

        public bool HasSecChannel(Guid channelId)
        {
            return secChannels.ContainsKey(channelId);
        }

        /// <summary>
        /// Wraps the object in a config via ExtractChannelsConfig and merges that config under the
        /// parent. This indexes descendants and channels too and gives colliding descendant Ids new
        /// Guids. The duplicate check above runs first, on the top-level Id.
        /// </summary>
        public void AddSecObject(SecObject parSecObject, SecObject secObject)
        {
            if (parSecObject != null)
            {
                if (!secObjects.ContainsKey(parSecObject.Id))
                {
                    throw new GardalorException("The not existing parent security object is given.");
                }
            }
            if (secObjects.ContainsKey(secObject.Id))
            {
                throw new ChannelsConfigException("This security object already exists.");
            }
            ChannelsConfig chConf = ExtractChannelsConfig(new List<SecObject>() { secObject }, null);

            AddChannelsConfig(parSecObject, chConf);
        }

        /// <summary>
        /// The root has no parent and throws. Otherwise the first indexed object, root included,
        /// whose direct children hold the Id is returned, so top-level objects return the root. An
        /// Id with no parent makes First throw InvalidOperationException.
        /// </summary>
        public SecObject GetParentSecObject(Guid secObjectId)
        {
            if (rootSecObject.Id == secObjectId)
            {
                throw new GardalorException($"Security object with identifier {secObjectId} It is root.");
            }

            return SecObjects.First(secObj => secObj.childObjects.Exists(so => so.Id == secObjectId));
        }

        /// <summary>
        /// Merges the contents of chConf's root into parSecObj, or into the root when parSecObj is
        /// null; chConf's root itself is not added. The walk indexes every incoming object and
        /// channel first, and attaches chConf's top-level children and channels to the parent only
        /// at the end.
        /// </summary>
        public void AddChannelsConfig(SecObject parSecObj, ChannelsConfig chConf, Dictionary<Guid, ChannelBindings> currentChannelBindings = null)
        {
            if (parSecObj != null && !secObjects.ContainsKey(parSecObj.Id))
            {
                throw new GardalorException("There is no specified parent element.");
            }

            Queue<SecObject> queue = new Queue<SecObject>();
            queue.Enqueue(chConf.rootSecObject);

            while (queue.Count > 0)
            {
                SecObject secObj = queue.Dequeue();
                foreach (SecObject item in secObj.childObjects)
                {
                    // An object equal to one already indexed is refused. One that merely shares an
                    // Id gets a new Guid instead, and since each object is indexed as it is
                    // visited, repeats within chConf are renamed too.
                    if (secObjects.ContainsValue(item))
                    {
                        throw new GardalorException("An attempt to insert an existing instance of the security object into the tree.");
                    }
                    if (GetSecObject(item.Id) != null)
                    {
                        // Ids are rewritten on the incoming instances themselves, so chConf's own
                        // index keys no longer match them afterwards.
                        item.Id = Guid.NewGuid();
                    }
                    queue.Enqueue(item);
                    // Keeps chConf's root out of this index if it turns up among the children.
                    if (item != chConf.rootSecObject)
                    {
                        secObjects.Add(item.Id, item);
                    }
                }
                foreach (var item in secObj.channels)
                {
                    if (secChannels.ContainsValue(item))
                    {
                        throw new GardalorException("An attempt to insert an existing instance of the channel into the tree.");
                    }
                    // When a bindings map is supplied, a renamed channel gets a copy of the
                    // bindings stored under its old Id. For example, an incoming channel X that
                    // collides becomes Y, and currentChannelBindings[Y] receives X's bindings
                    // through GetCopiedChannelBindings. If X has no entry, nothing is added.
                    if (GetChannel(item.Id) != null)
                    {
                        if (currentChannelBindings != null)
                        {
                            var oldId = item.Id;
                            item.Id = Guid.NewGuid();
                            if (currentChannelBindings.TryGetValue(oldId, out var oldBindings))
                            {
                                var newBindings = oldBindings.GetCopiedChannelBindings();
                                currentChannelBindings.Add(item.Id, newBindings);
                            }
                        }
                        else 
                        {
                            item.Id = Guid.NewGuid();
                        }
                    }
                    secChannels.Add(item.Id, item);
                }
            }

            if (parSecObj == null)
            {
                parSecObj = rootSecObject;
            }

            // Only the top level is attached here; deeper objects come along as children of these.
            foreach (var item in chConf.rootSecObject.childObjects)
            {
                parSecObj.childObjects.Add(item);
            }

            foreach (var item in chConf.rootSecObject.channels)
            {
                parSecObj.channels.Add(item);
            }
        }

        /// <summary>
        /// Builds a throwaway config whose new root takes the given objects and channels,
        /// re-indexes it with TraverseTree, and returns GetDeepCopy of it if IsValid passes, or
        /// null otherwise. A repeated Id throws from TraverseTree before IsValid runs. The given
        /// objects are added to the temporary root's lists without being removed from where they
        /// already sit.
        /// </summary>
        public static ChannelsConfig ExtractChannelsConfig(IEnumerable<SecObject> secObjArr, IEnumerable<SecChannel> chArr)
        {
            ChannelsConfig tempCfg = new ChannelsConfig();

            if (secObjArr != null)
            {
                tempCfg.rootSecObject.childObjects.AddRange(secObjArr);
            }
            if (chArr != null)
            {
                tempCfg.rootSecObject.channels.AddRange(chArr);
            }

            TraverseTree(tempCfg.rootSecObject, out var secObjects, out var secChannels);
            secObjects.Add(tempCfg.rootSecObject.Id, tempCfg.rootSecObject);
            tempCfg.secObjects = secObjects;
            tempCfg.secChannels = secChannels;
            if (tempCfg.IsValid)
            {
                return tempCfg.GetDeepCopy();
            }

            return null;
        }

        /// <summary>
        /// Copies the root's lists with ToArray and extracts its children and channels without the
        /// root itself.
        /// </summary>
        public static ChannelsConfig ExtractChannelsConfig(SecObject rootSobj)
        {
            return ExtractChannelsConfig(rootSobj.childObjects.ToArray(), rootSobj.channels.ToArray());
        }

        /// <summary>
        /// Removes the channel from the first object whose list holds it, then from the index. The
        /// breaks are needed because removing from a List inside its own foreach throws on the next
        /// step. An unknown Id does nothing.
        /// </summary>
        public void RemoveSecChannel(Guid id)
        {
            if (secChannels.ContainsKey(id))
            {
                bool isFind = false;
                foreach (SecObject so in secObjects.Values)
                {
                    foreach (SecChannel ch in so.channels)
                    {
                        if (ch.Id == id)
                        {
                            so.channels.Remove(ch);
                            isFind = true;
                            break;
                        }
                    }
                    if (isFind)
                    {
                        break;
                    }
                }
                secChannels.Remove(id);
            }
        }

        /// <summary>
        /// After the removals, the channel index, every object's channel list and the object index
        /// are replaced with new collections holding the same entries. References to the old
        /// collections taken earlier do not see later changes.
        /// </summary>
        public void RemoveSecChannels(List<Guid> channelToRemoveIds)
        {
            foreach (Guid id in channelToRemoveIds)
            {
                RemoveSecChannel(id);
            }
            secChannels = new Dictionary<Guid, SecChannel>(this.secChannels);
            foreach (var so in secObjects.Values)
            {
                so.channels = new List<SecChannel>(so.channels);
            }
            secObjects = new Dictionary<Guid, SecObject>(this.secObjects);
        }

        /// <summary>
        /// Extracts the subtree at the object to collect every descendant and channel Id, removes
        /// those Ids from both indexes, then detaches the object from its parent. The parent is
        /// found by scanning the remaining indexed objects, root included. An unknown Id does
        /// nothing.
        /// </summary>
        public void RemoveSecObject(Guid id)
        {
            if (secObjects.ContainsKey(id))
            {
                ChannelsConfig objectToRemoveConfig = ExtractChannelsConfig(new SecObject[] { secObjects[id] }, null);
                foreach (var ch in objectToRemoveConfig.secChannels.Values)
                {
                    secChannels.Remove(ch.Id);
                }
                foreach (var so in objectToRemoveConfig.secObjects.Values)
                {
                    secObjects.Remove(so.Id);
                }
                bool isFind = false;
                foreach (SecObject so in secObjects.Values)
                {
                    foreach (SecObject sobj in so.childObjects)
                    {
                        if (sobj.Id == id)
                        {
                            so.childObjects.Remove(sobj);
                            isFind = true;
                            break;
                        }
                    }
                    if (isFind)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Like RemoveSecChannels, this replaces each object's channel list and the object index
        /// with new collections after the removals; the channel index keeps its instance.
        /// </summary>
        public void RemoveSecObjects(List<Guid> ids)
        {
            foreach (Guid id in ids)
            {
                RemoveSecObject(id);
            }
            foreach (var so in secObjects.Values)
            {
                so.channels = new List<SecChannel>(so.channels);
            }
            secObjects = new Dictionary<Guid, SecObject>(this.secObjects);
        }

        /// <summary>
        /// Replaces only the object index, leaving the tree and channel index alone, so the entries
        /// passed must match the tree, root included, for IsValid to pass.
        /// </summary>
        public void SetSecObjects(Dictionary<Guid, SecObject> secObjects)
        {
            this.secObjects = secObjects;
        }

        /// <summary>
        /// Every instance logs through the shared CommonConfig logger.
        /// </summary>
        public IMcLogger Logger
        {
            get
            {
                return CommonConfig.CommonConfigLogger;
            }
        }

        /// <summary>
        /// Returns the message unchanged as this class's ILogFormatter formatting.
        /// </summary>
        public string GetFormattedLogStr(string info)
        {
            return info;
        }
    }
}
