/*
 * Data carriers between the recognition library and the tracker. GroupDescriptionEx wraps a
 * GroupDescription and its timestamp, turns the flags bitfield into named booleans through
 * IsFlagRaised, and collects the group's blobs in two lists. RecogResult gathers such groups for
 * one channel and time. BlobEx wraps a Blob with an approximation flag, Command stores a
 * CommandType as an int, and Settings pairs general and channel settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CommonTools;
using CommonTools.CS2CppWrapper.Scenarios.LineCounting;
using CommonTools.CS2CppWrapper.Scenarios.Tracker;
using log4net;

namespace Gardalor.Analysis.TrackerNS
{
    [Serializable]
    public class Settings
    {
        public ChannelSettings ChannelSettings { get; set; }

        public GeneralSettings GeneralSettings { get; set; }

        /// <summary>
        /// Both parts are created here, so a new Settings never has null members.
        /// </summary>
        public Settings()
        {
            GeneralSettings = new GeneralSettings();
            ChannelSettings = new ChannelSettings();
        }
    }

    [Serializable]
    public class BlobEx
    {
        public Blob Blob;
        public bool IsGoodApproxBlob;

        public BlobEx(ref Blob blob)
        {
            Blob = blob;
            IsGoodApproxBlob = false;
        }
    }

    [Serializable]
    public class GroupDescriptionEx
    {
        private List<BlobEx> _objects;
        private List<BlobEx> _allObjects;

        /// <summary>
        /// Tests one bit of Group.flags; bit index 3 gives mask 8, for example. C# masks an int
        /// shift count to 5 bits, so only indices 0..31 address distinct bits.
        /// </summary>
        public bool IsFlagRaised(TrackFlagsBitIndex bitIndex)
        {
            var mask = 1 << ((int)bitIndex);
            return ((Group.flags & mask) == mask);
        }

        public readonly GroupDescription Group;
        public readonly long Time;
        private ArrayList _contour;

        public bool IsTrackExist
        {
            get
            {
                return IsFlagRaised(TrackFlagsBitIndex.tfbiTrackExist);
            }
        }

        public bool IsStatic
        {
            get
            {
                return IsFlagRaised(TrackFlagsBitIndex.tfbiStatic);
            }
        }

        public bool IsHole
        {
            get
            {
                return IsFlagRaised(TrackFlagsBitIndex.tfbiHole);
            }
        }

        public bool IsLost
        {
            get
            {
                return IsFlagRaised(TrackFlagsBitIndex.tfbiLost);
            }
        }

        /// <summary>
        /// Derived from two flags only: a group is normal when it is neither lost nor static,
        /// whatever its other flags are.
        /// </summary>
        public bool IsNormal
        {
            get
            {
                return !IsLost && !IsStatic;
            }
        }

        public bool IsSmallObject
        {
            get
            {
                return IsFlagRaised(TrackFlagsBitIndex.tfbiSmallSize);
            }
        }

        public bool IsCompound
        {
            get
            {
                return IsFlagRaised(TrackFlagsBitIndex.tfbiCompound);
                
            }
        }

        public bool IsTestFlagRaised
        {
            get
            {
                return IsFlagRaised(TrackFlagsBitIndex.tfbitestFlag);
            }
        }

        /// <summary>
        /// Reads the tfbiEdgeMissed bit.
        /// </summary>
        public bool IsNoiseCandidate
        {
            get
            {
                return IsFlagRaised(TrackFlagsBitIndex.tfbiEdgeMissed);
            }
        }

        public bool IsAccepted
        {
            get
            {
                return IsFlagRaised(TrackFlagsBitIndex.tfbiAccepted);
            }
        }

        public bool IsTerminateExist
        {
            get
            {
                return IsFlagRaised(TrackFlagsBitIndex.tfbiTerminateExist);
            }
        }

        public bool IsCurrentBlobWithoutTrack
        {
            get
            {
                return IsFlagRaised(TrackFlagsBitIndex.tfbiCurrentBlobWithoutTrack);
            }
        }

        public bool IsFalseTrack
        {
            get
            {
                return IsFlagRaised(TrackFlagsBitIndex.tfbiFalseTrack);
            }
        }

        /// <summary>
        /// Created empty by the constructor and filled through AddObject, whereas AllObjects stays
        /// null until AddRawObject runs or it is assigned.
        /// </summary>
        public List<BlobEx> Objects
        {
            get
            {
                return _objects;
            }
        }

        public List<BlobEx> AllObjects
        {
            get
            {
                return _allObjects;
            }
            set
            {
                _allObjects = value;
            }
        }

        /// <summary>
        /// Created empty by the constructor; nothing in this class adds to it.
        /// </summary>
        public ArrayList Contour
        {
            get
            {
                return _contour;
            }
        }

        public GroupDescriptionEx(GroupDescription group, long time)
        {
            Group = group;
            Time = time;
            _objects = new List<BlobEx>();
            _contour = new ArrayList();
        }

        public void AddObject(BlobEx blob)
        {
            _objects.Add(blob);
        }

        /// <summary>
        /// Creates the list on first use.
        /// </summary>
        public void AddRawObject(BlobEx blob)
        {
            if (_allObjects == null)
                _allObjects = new List<BlobEx>();

            _allObjects.Add(blob);
        }
    }

    

    public class RecogResultBase
    {
        public RecogResultBase(int channelIndex)
        {
            _channelIndex = channelIndex;
        }

        private int _channelIndex;

        public int ChannelIndex
        {
            get { return _channelIndex; }
        }
    }

    [Serializable]
    public class Command
    {
        /// <summary>
        /// Stored as an int and cast back to CommandType on each read.
        /// </summary>
        private readonly int _type;

        public Command(CommandType type)
        {
            _type = (int)type;
        }

        public CommandType Type
        {
            get
            {
                return (CommandType)_type;
            }
        }
    }

    public class RecogResult : RecogResultBase
    {
        public readonly long Time;
        public int intensityMode;
        public long firstTime;
        public int needCheckParams;
        /// <summary>
        /// Null until the first AddGroup, so Groups returns null for a result that has no groups.
        /// </summary>
        private ArrayList _groups;

        public LibResult LibRes;

        public RecogResult(int channelIndex, long time) : base(channelIndex)
        {
            Time = time;
        }

        public ArrayList Groups
        {
            get
            {
                return _groups;
            }
        }

        public void AddGroup(GroupDescriptionEx data)
        {
            if (_groups == null)
                _groups = new ArrayList();
            _groups.Add(data);
        }
    }
}
