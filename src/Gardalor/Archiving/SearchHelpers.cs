/*
 * Holds serializable archive metadata: per-channel and per-server time ranges, links to frames and
 * frame parts in storage, video fragments with a merge routine, and a comparer that orders frame
 * parts by color distance. Fields marked OptionalField may be missing from a stream and then keep
 * their defaults. ArchiveServerInfo rebuilds its URL set from the single ServerUrl after
 * deserialization. FramePartLink stores its rectangle as a RectangleF and converts it to a WPF
 * Rect on each access.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Runtime.Serialization;
using System.Collections.Concurrent;
using System.Windows;
using Gardalor.Analysis;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Archiving
{
    [Serializable]
    [GardalorSerializable]
    public class ArchiveChannelInfo
    {
        public readonly Guid Id;

        public DateTime? FirstFrameTime;
        public DateTime? LastFrameTime;

        public DateTime? FirstSoundFrameTime;
        public DateTime? LastSoundFrameTime;

        public ArchiveChannelInfo(Guid id)
        {
            this.Id = id;
        }
    }

    [Serializable]
    [GardalorSerializable]
    public class ArchiveServerInfo
    {
        public ArchiveServerInfo()
        {

        }

        private string serverName;
        public string ServerName
        {
            get
            {
                return serverName;
            }
            set
            {
                serverName = value;
            }
        }

        public DateTime? MinArchiveTime;
        public DateTime? MaxArchiveTime;

        /// <summary>
        /// Searched linearly by GetChannel; duplicate ids are allowed and the first match wins.
        /// </summary>
        public List<ArchiveChannelInfo> ChannelsInfo = new List<ArchiveChannelInfo>();
        [OptionalField]
        public List<NewArchive.ArchiveTypes> AvailableArchiveTypes = new List<NewArchive.ArchiveTypes>();

        [OptionalField]
        public bool? IsErrorInFramesSaving;
        [OptionalField]
        public bool? IsErrorInDbSaving;
        [OptionalField]
        public bool? IsErrorInAllDrivesCorrupted;

        [OptionalField]
        [Obsolete("Use Serverurls.")]
        public string ServerUrl;
        [OptionalField]
        public ClientServer.ServerUrls ServerUrls;

        public ArchiveChannelInfo GetChannel(Guid channelId)
        {
            foreach (var channel in this.ChannelsInfo)
            {
                if (channel.Id == channelId)
                {
                    return channel;
                }
            }

            return null;
        }

        /// <summary>
        /// Runs after deserialization. When IsUrlsNullOrEmpty reports ServerUrls as empty, for
        /// example when a stream carried only the obsolete ServerUrl, the set is rebuilt from that
        /// single URL.
        /// </summary>
        [OnDeserialized()]
        private void OnDeserializedMethod(StreamingContext context)
        {
            if (this.ServerUrls.IsUrlsNullOrEmpty())
            {
                this.ServerUrls = new ClientServer.ServerUrls(this.ServerUrl);
            }
        }
    }
    [Serializable]
    [GardalorSerializable]
    public class FrameLink
    {
        /// <summary>
        /// physicLink is kept by reference as given; the array is not copied.
        /// </summary>
        public FrameLink(Guid srcid, DateTime timestmp, byte[] physicLink)
        {
            this.srcid = srcid;
            this.timestmp = timestmp;
            this.physicLink = physicLink;
        }

        public Guid srcid;
        public DateTime timestmp;
        public byte[] physicLink;
    }

    [Serializable]
    [GardalorSerializable]
    public class FramePartLink : FrameLink
    {
        /// <summary>
        /// position goes through the Rect property, which narrows each coordinate to float; the
        /// link type defaults to CustomObject.
        /// </summary>
        public FramePartLink(Guid id, Guid srcid, DateTime timestmp, byte[] physicLink, Rect position, byte[] index, FramePartLinkType partLinkType = FramePartLinkType.CustomObject)
            : base(srcid, timestmp, physicLink)
        {
            this.id = id;
            this.position = position;
            this.index = index;
            FramePartLinkType = partLinkType;
        }

        /// <summary>
        /// This overload stores the float rectangle directly and leaves index null.
        /// </summary>
        public FramePartLink(Guid id, Guid srcid, DateTime timestmp, byte[] physicLink, RectangleF positionF)
            : base(srcid, timestmp, physicLink)
        {
            this.id = id;
            this.positionF = positionF;
            FramePartLinkType = FramePartLinkType.CustomObject;
        }

        public Guid id;

        /// <summary>
        /// The only backing store for both position and PositionF.
        /// </summary>
        private RectangleF positionF;

        public byte[] index;

        [OptionalField]
        public double ColorDistance;

        [OptionalField]
        public Guid GroupId;

        [OptionalField]
        public int GroupMemberCount;

        [OptionalField]
        public int GroupMemberNumber;

        [OptionalField]
        public FramePartLinkType FramePartLinkType;

		/// <summary>
		/// Converts the float rectangle to a WPF Rect on every get and back on every set, so a
		/// double set here comes back as the nearest float.
		/// </summary>
		public Rect position
		{
			get
			{
				var p = new Rect();
				p = new Rect
					(positionF.Left,
					positionF.Top,
					positionF.Width,
					positionF.Height);
				return p;
			}
			set
			{
				positionF = new RectangleF
					((float)value.Left ,
					(float)value.Top ,
					(float)value.Width ,
					(float)value.Height );
			}
		}

		public RectangleF PositionF
		{
			get
			{
				return this.positionF;
			}
			set
			{
				this.positionF = value;
			}
		}

        /// <summary>
        /// Orders by timestmp with null first: the same reference or two nulls give 0, a null left
        /// side gives -1, a null right side gives 1. Usable as a Comparison for sorting links.
        /// </summary>
        public static int CompareByTime(FramePartLink l1, FramePartLink l2)
        {
            if (l1 == l2)
            {
                return 0;
            }
            if (l1 == null)
            {
                return -1;
            }
            else if (l2 == null)
            {
                return 1;
            }

            return DateTime.Compare(l1.timestmp, l2.timestmp);
        }
    }


    [Serializable]
    [GardalorSerializable]
    public class VideoFragment : IComparable<VideoFragment>
    {
        public VideoFragment(Guid id, FrameLink begLink, FrameLink endLink, NewArchive.FragmentTypes fragmentType = NewArchive.FragmentTypes.Normal)
        {
            this.id = id;
            this.begLink = begLink;
            this.endLink = endLink;
            this.FragmentType = fragmentType;
        }

        public Guid id;

        public FrameLink begLink;
        public FrameLink endLink;

        public NewArchive.FragmentTypes FragmentType;

        /// <summary>
        /// Inclusive range widened by 100 ms on each side. With begin 10:00:00.000 and end
        /// 10:00:05.000, 09:59:59.950 and 10:00:05.100 match, but 10:00:05.101 does not.
        /// </summary>
        public bool ContainsTime(DateTime timestamp)
        {
            if (timestamp >= begLink.timestmp.AddMilliseconds(-100) && timestamp <= endLink.timestmp.AddMilliseconds(100))
            {
                return true;
            }

            return false;
        }

        // returns quantity of fragments in result objesctsResult
        public static int CombineFragments(bool forward,
            VideoFragment[] objectsFromDb, VideoFragment[] objectsFromHash,
            out VideoFragment[] objectsResult)
        {
            // Returns the result length, or 0 with a null result when both lists are empty. When
            // only one list has items, that same array is returned, not a copy.
            objectsResult = null;

            if ((objectsFromDb == null || objectsFromDb.Length < 1) && (objectsFromHash == null || objectsFromHash.Length < 1))
            {
                return 0;
            }
            if (objectsFromDb == null || objectsFromDb.Length < 1)
            {
                objectsResult = objectsFromHash;
                return objectsResult.Length;
            }
            if (objectsFromHash == null || objectsFromHash.Length < 1)
            {
                objectsResult = objectsFromDb;
                return objectsFromDb.Length;
            }

            // Forward looks up the first cached fragment's id in the database list; database items
            // before it are kept, and the whole cached list follows. For example, db A B C and
            // cached C D give A B C D. With no match, all db items are followed by all cached
            // items.
            if (forward)
            {
                int sharedIdIndex = -1;
                for (int i = 0; i < objectsFromDb.Length; i++)
                {
                    if (objectsFromDb[i].id == objectsFromHash[0].id)
                    {
                        sharedIdIndex = i;
                        break;
                    }
                }
                if (sharedIdIndex == -1)
                {
                    objectsResult = new VideoFragment[objectsFromDb.Length + objectsFromHash.Length];
                    Array.Copy(objectsFromDb, objectsResult, objectsFromDb.Length);
                    Array.Copy(objectsFromHash, 0, objectsResult, objectsFromDb.Length, objectsFromHash.Length);
                }
                else if (sharedIdIndex == 0)
                {
                    objectsResult = new VideoFragment[objectsFromHash.Length];
                    Array.Copy(objectsFromHash, 0, objectsResult, 0, objectsFromHash.Length);
                }
                else
                {
                    objectsResult = new VideoFragment[sharedIdIndex + objectsFromHash.Length];
                    Array.Copy(objectsFromDb, 0, objectsResult, 0, sharedIdIndex);
                    Array.Copy(objectsFromHash, 0, objectsResult, sharedIdIndex, objectsFromHash.Length);
                }
            }
            else
            {
                // Backward swaps the roles: the first database id is looked up in the cached list,
                // and the cached items before it are followed by the whole database list. For
                // example, cached X Y Z and db Z W give X Y Z W.
                int sharedIdIndex = -1;
                for (int i = 0; i < objectsFromHash.Length; i++)
                {
                    if (objectsFromHash[i].id == objectsFromDb[0].id)
                    {
                        sharedIdIndex = i;
                        break;
                    }
                }
                if (sharedIdIndex == -1)
                {
                    objectsResult = new VideoFragment[objectsFromDb.Length + objectsFromHash.Length];
                    Array.Copy(objectsFromHash, objectsResult, objectsFromHash.Length);
                    Array.Copy(objectsFromDb, 0, objectsResult, objectsFromHash.Length, objectsFromDb.Length);
                }
                else if (sharedIdIndex == 0)
                {
                    objectsResult = new VideoFragment[objectsFromDb.Length];
                    Array.Copy(objectsFromDb, 0, objectsResult, 0, objectsFromDb.Length);
                }
                else
                {
                    objectsResult = new VideoFragment[sharedIdIndex + objectsFromDb.Length];
                    Array.Copy(objectsFromHash, 0, objectsResult, 0, sharedIdIndex);
                    Array.Copy(objectsFromDb, 0, objectsResult, sharedIdIndex, objectsFromDb.Length);
                }
            }

            return objectsResult.Length;
        }

        /// <summary>
        /// Compares begin times only, so fragments that start together compare equal; a null
        /// subject throws.
        /// </summary>
        public int CompareTo(VideoFragment subject)
        {
            return this.begLink.timestmp.CompareTo(subject.begLink.timestmp);
        }
    }
}

/// <summary>
/// Sorts by ascending Link.ColorDistance with null items first; a NaN distance compares equal to
/// any value.
/// </summary>
public class FramePartDistanceComparer : IComparer<FramePartWithReqId>
{
    public int Compare(FramePartWithReqId x, FramePartWithReqId y)
    {
        if (x == null)
        {
            if (y == null)
            {
                return 0;
            }

            return -1;
        }

        if (y == null)
        {
            return 1;
        }

        if (x.Link.ColorDistance > y.Link.ColorDistance)
        {
            return 1;
        }

        if (x.Link.ColorDistance < y.Link.ColorDistance)
        {
            return -1;
        }

        return 0;
    }
}
