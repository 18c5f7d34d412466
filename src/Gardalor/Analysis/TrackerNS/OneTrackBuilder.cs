/*
 * Accumulates one track's blob list from successive GroupDescriptionEx updates and exposes flags
 * read from the most recent group. Update stores the newest group and takes the track id on its
 * first call. When the group asks for a rebuild, Update refills the list from gd.Objects.
 * Otherwise it keeps one trailing provisional blob, made from the group rectangle, and overwrites
 * it on each following update. CreateNew replaces the list with gd.Objects alone. Alert-processing
 * state is NonSerialized and reset by OnDeserializedMethod, while the Guid is fixed when the
 * instance is constructed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Gardalor.Analysis.TrackerNS;
using CommonTools;
using CommonTools.CS2CppWrapper.Scenarios.Tracker;
using System.Runtime.Serialization;

namespace Gardalor.Analysis.TrackerNS
{
    [Serializable]
    public class OneTrackBuilder
    {
        private List<BlobEx> _trackList;
        private int _id;
        private GroupDescriptionEx _prevGroup;

        public DateTime PrevDrawTime { get; set; }

        /// <summary>
        /// Latches: it turns true after any group that is not small, and Update and CreateNew never
        /// set it back to false.
        /// </summary>
        private bool _isNormalSize;

        private readonly Guid _guidID;

        
        /// <summary>
        /// Excluded from serialization; OnDeserializedMethod recreates these fields, otherwise
        /// AlertsList would be null after deserializing.
        /// </summary>
        [NonSerialized()]private bool _isProcessedByAlertGenerator;
        [NonSerialized()]private List<object> _alertsList;

        public AlertContext AlertProcessorContext;

        [OnDeserialized]private void OnDeserializedMethod(StreamingContext context)
        {
            _isProcessedByAlertGenerator = false;
            _alertsList = new List<object>();
        }

        public bool IsProcessedByAlertGenerator
        {
            get { return _isProcessedByAlertGenerator; }
            set { _isProcessedByAlertGenerator = value; }
        }

        public Guid Guid
        {
            get { return _guidID; }
        }

        public List<object> AlertsList
        {
            get { return _alertsList; }
        }

        public List<BlobEx> TrackList
        {
            get
            {
                return _trackList;
            }
        }

        /// <summary>
        /// Null until Update or CreateNew has stored a group.
        /// </summary>
        public GroupDescriptionEx LastBlob
        {
            get
            {
                if (_prevGroup == null)
                    return null;
                return _prevGroup;
            }
        }

        public OneTrackBuilder()
        {
            _guidID = Guid.NewGuid();
            _alertsList = new List<object>();
            _isProcessedByAlertGenerator = false;
            PrevDrawTime = DateTime.MinValue;
        }

        public int Id
        {
            get
            {
                return _id;
            }
        }

        /// <summary>
        /// This and the following flag properties dereference _prevGroup, so Update or CreateNew
        /// must run first. A track is drawn only if it exists and its group is not small, accepted
        /// or a false track.
        /// </summary>
        public bool IsNeedDrawTrack
        {
            get
            {
                return _prevGroup.IsTrackExist && !_prevGroup.IsSmallObject && !_prevGroup.IsAccepted && !_prevGroup.IsFalseTrack;
            }
        }

        public bool IsTerminateExist
        {
            get
            {
                return _prevGroup.IsTerminateExist;
            }
        }

        public bool IsCurrentBlobWithoutTrack
        {
            get
            {
                return _prevGroup.IsCurrentBlobWithoutTrack;
            }
        }

        public bool IsTestFlagRaised
        {
            get
            {
                return _prevGroup.IsTestFlagRaised;
            }
        }

        public bool IsNormalObject
        {
            get
            {
                return _prevGroup.IsNormal;
            }
        }

        public bool IsNoiseCandidate
        {
            get
            {
                return _prevGroup.IsNoiseCandidate;
            }
        }

        public bool IsLost
        {
            get
            {
                return _prevGroup.IsLost;
            }
        }


        /// <summary>
        /// True when the last entry of _trackList is the provisional blob built from the group
        /// rectangle, which the next non-rebuild Update overwrites.
        /// </summary>
        private bool _isLastTempBlobAdded;


        public void Update(GroupDescriptionEx gd)
        {
            _prevGroup = gd;

            if (!_isNormalSize)
            {
                _isNormalSize = !gd.IsSmallObject;
            }

            // Only the first call sets the id; later groups with another id do not change it.
            if (_trackList == null)
            {
                _trackList = new List<BlobEx>();
                _id = gd.Group.id;
            }

            // The provisional blob uses the group's real rectangle and the timestamp of the group
            // description.
            var blob = new Blob {x = gd.Group.realX, y = gd.Group.realY, w = gd.Group.realW, h = gd.Group.realH, time = gd.Time};

            var blobEx = new BlobEx(ref blob);

            // Rebuild path: the list becomes gd.Objects, and IsProcessedByAlertGenerator is reset
            // to false.
            if(gd.Group.isNeedRebuild != 0)
            {
                _isProcessedByAlertGenerator = false;
                _trackList.Clear();
                foreach (var blb in gd.Objects)
                {
                    _trackList.Add(blb);
                }

                // The provisional blob is appended only if it is newer than the last object.
                // Example: the last object has time 100 and gd.Time is 120, so it is appended.
                // With gd.Time 100 it is not appended, and the flag stays false, so the next
                // normal Update appends instead of overwriting.
                if (_trackList.Count == 0 || blobEx.Blob.time > _trackList[_trackList.Count - 1].Blob.time)
                {
                    _trackList.Add(blobEx);
                    _isLastTempBlobAdded = true;
                }
                else
                {
                    _isLastTempBlobAdded = false;
                }
            }
            else
            {
                // Overwrite the previous provisional blob so that at most one such blob trails the
                // list.
                if (_isLastTempBlobAdded)
                    _trackList[_trackList.Count - 1] = blobEx;
                else
                {
                    _trackList.Add(blobEx);
                    _isLastTempBlobAdded = true;
                }
            }

        }

        /// <summary>
        /// Unlike Update, this always takes the id from gd. It adds no provisional blob and leaves
        /// _isLastTempBlobAdded unchanged.
        /// </summary>
        public void CreateNew(GroupDescriptionEx gd)
        {
            _prevGroup = gd;

            if (!_isNormalSize)
            {
                _isNormalSize = !gd.IsSmallObject;
            }

            _trackList = new List<BlobEx>();
            _id = gd.Group.id;

            // The list receives the same BlobEx instances held by gd.Objects, not new ones.
            foreach (var blb in gd.Objects)
            {
                _trackList.Add(blb);
            }
        }
    }
}
