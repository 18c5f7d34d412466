/*
 * Event payloads derived from RawEvent that the tracker exchanges: frame-processing markers,
 * resolved tracks, alert-zone settings, track-to-object links, people-counting totals, smoothed
 * tracks and LtiEvent tracks. Several events do not hold their OneTrackBuilder or AlertSettings as
 * an object. They keep it as a byte array written by BinarySerializer, and the matching property
 * deserializes it again on every read. So edits to a returned object never reach the event unless
 * the object is assigned back through the setter. Other events keep lists or objects by plain
 * reference.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using Gardalor.RealTimeFrameProviding;
using CommonTools;
using CommonTools.CS2CppWrapper.Scenarios.Tracker;

namespace Gardalor.Analysis.TrackerNS
{
    [Serializable]
    [Guid("B1B2C27D-68A5-40C0-88E3-77010B58E56C")]
    public class NewFrameProcessedEvent : RawEvent
    {
        public readonly bool Begin;

        public NewFrameProcessedEvent(bool begin)
        {
            Begin = begin;
        }
    }

    [Serializable]
    [Guid("6A19F768-0E97-4A84-B476-CAFBD1DBFC65")]
    [EventSource("86C4DA90-11F3-4EF6-9420-8EAEB1D565A0")]
    public class TrackResolveEvent : RawEvent
    {
        public Guid TrackGuid;
        /// <summary>
        /// Null until Track is assigned; while it is null the getter returns null instead of
        /// deserializing.
        /// </summary>
        private byte[] serializedTrack;

        public OneTrackBuilder Track
        {
            // Every read builds a new OneTrackBuilder from the stored bytes, so repeated reads do
            // not return the same instance.
            get
            {
                if (serializedTrack == null)
                    return null;

                using (var stream = new MemoryStream(serializedTrack))
                {
                    return BinarySerializer.Deserialize<OneTrackBuilder>(stream);
                }
            }
            // The bytes are taken at assignment time, so changes made later to the assigned
            // builder are not seen by readers of this event.
            set
            {
                using(var stream = new MemoryStream())
                {
                    BinarySerializer.Serialize(stream, value);
                    stream.Position = 0;
                    serializedTrack = stream.ToArray();
                }
            }
        }
        public BlobEx LastBlob;
    }

    [Serializable]
    [Guid("6A19F368-0E92-1D22-B476-CAFBD1DBFC45")]
    public class TrackResolveExEvent : RawEvent
    {
        private byte[] serializedTrack;

        /// <summary>
        /// Same byte-array round trip as TrackResolveEvent.Track: null before the first assignment,
        /// and a freshly deserialized builder on each read.
        /// </summary>
        public OneTrackBuilder Track
        {
            get
            {
                if (serializedTrack == null)
                    return null;

                using (var stream = new MemoryStream(serializedTrack))
                {
                    return BinarySerializer.Deserialize<OneTrackBuilder>(stream);
                }
            }
            set
            {
                using (var stream = new MemoryStream())
                {
                    BinarySerializer.Serialize(stream, value);
                    stream.Position = 0;
                    serializedTrack = stream.ToArray();
                }
            }
        }
        /// <summary>
        /// Unlike TrackResolveEvent, the last blob here is the whole GroupDescriptionEx rather than
        /// a single BlobEx.
        /// </summary>
        public GroupDescriptionEx LastBlob;

        public bool IsGoodSize;

    }

    [Serializable]
    [EventSource("86C4DA90-11F3-4EF6-9420-8EAEB1D565A0")]
    [Guid("53821763-CDB0-46D2-BBCE-70FC1405D79F")]
    public class TrackAlertZonesUpdateEvent : RawEvent
    {
        /// <summary>
        /// The list is held by reference, not serialized to bytes, so the sender and receivers
        /// share the same list object.
        /// </summary>
        private List<AlertSettings> settings;

        public List<AlertSettings> Settings
        {
            get { return settings; }
            set { settings = value; }
        }
    }

    [Serializable]
    [EventSource("86C4DA90-11F3-4EF6-9420-8EAEB1D565A0")]
    [EventSaveable(EventSaveMode.AsPacket, "TrackingZone", EventGenerationFrequency.OnUserPropertyChange)]
    [Guid("2DCFE220-78A3-404B-8AA5-493533F64932")]
    public class TrackAlertZoneElementEvent : RawEvent
    {
        [EventFieldSaveableOrScenariesUsable(0, true)]
        public Guid AlertZoneID;

        [EventFieldSaveableOrScenariesUsable(1, false)]
        private byte[] serializedSettings;

        /// <summary>
        /// Settings must be assigned before it is read. While serializedSettings is null, the
        /// MemoryStream constructor throws ArgumentNullException, because this getter has no null
        /// check like the track events do.
        /// </summary>
        public AlertSettings Settings
        {
            get
            {
                AlertSettings res;
                using (var stream = new MemoryStream(serializedSettings))
                {
                    res = BinarySerializer.Deserialize<AlertSettings>(stream);
                }
                return res;
            }
            set
            {
                using (var stream = new MemoryStream())
                {
                    BinarySerializer.Serialize(stream, value);
                    stream.Position = 0;
                    serializedSettings = stream.ToArray();
                }

            }
        }
    }

    [Serializable]
    [EventSaveable(EventSaveMode.AsPacket, "TrackMOLink", EventGenerationFrequency.Average)]
    [EventLocalOnly]
    [Guid("2E1A1A42-325C-4711-8037-F2DC49B2DA93")]
    public class TrackMoLinkEvent : RawEvent
    {
        /// <summary>
        /// The two ids are the only payload; both fields carry the saveable attribute with
        /// positions 0 and 1.
        /// </summary>
        [EventFieldSaveableOrScenariesUsable(0, true)]
        public Guid TrackID;

        [EventFieldSaveableOrScenariesUsable(1, true)]
        public Guid MotionObjectID;
    }

    [Serializable]
    [Guid("2DCFE220-78A2-174B-8AA5-495733F71432")]
    public class PeopleCountingEventRealTimeEvent : RawEvent
    {
        public long InCount;
        public long OutCount;
    }

    [Serializable]
    [Guid("A2366638-F5C7-498B-AF16-18469D382107")]
    public class SmoothTrackEvent : RawEvent
    {
        /// <summary>
        /// Stored by reference, so the sender and every receiver share the same blob list.
        /// </summary>
        private List<BlobEx> list;

        public List<BlobEx> Track
        {
            get
            {
                return list;
            }
            set
            {
                list = value;
            }
        }

        public Guid ID;

        public bool Accepted;
    }

    [Serializable]
    [Guid("2E3A7A42-865C-1713-8031-F8DC92B5DA18")]
    public class LtiEvent : RawEvent
    {
        public Guid TrackID;

        /// <summary>
        /// Kept as a direct reference rather than as serialized bytes, so the event and its sender
        /// share one builder object.
        /// </summary>
        public OneTrackBuilder Track;
    }
}
