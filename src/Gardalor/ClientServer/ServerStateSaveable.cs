/*
 * Holds persisted server state as a list of per-channel analyser states keyed by channel id. A
 * lookup for a missing channel creates a state and stores it. Deserialization hooks replace lists
 * that come back null when older data lacks those optional fields.
 */
namespace Gardalor.ClientServer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Runtime.Serialization;

    [Serializable]
    [GardalorSerializable]
    public class ServerStateSaveable
    {
        [OptionalField]
        public List<Tuple<Guid, ChannelAnalyserState>> ChannelsStates = new List<Tuple<Guid, ChannelAnalyserState>>();
        public ChannelAnalyserState GetChannelAnalyserState(Guid channelId)
        {
            // This is a linear search; if an id appears twice, the first entry wins.
            var channelState = ChannelsStates.Where(a => a.Item1 == channelId).Select(tuple => tuple.Item2).FirstOrDefault();
            if (channelState == null)
            {
                // The new state is stored, so later calls for the same id return this same
                // instance.
                channelState = new ChannelAnalyserState();
                ChannelsStates.Add(new Tuple<Guid, ChannelAnalyserState>(channelId, channelState));
            }

            return channelState;
        }

        [OnDeserialized]
        private void OnDeserializedMethod(StreamingContext context)
        {
            // Field initializers do not run during formatter deserialization, so an optional list
            // missing from the data arrives here as null.
            if (ChannelsStates == null)
            {
                ChannelsStates = new List<Tuple<Guid, ChannelAnalyserState>>();
            }

        }
    }

    [Serializable]
    [GardalorSerializable]

    public class ChannelAnalyserState
    {
        [OptionalField]
        public Guid ActiveTourId;
        [OptionalField]
        public int LastTourPosition;


        [OnDeserialized]
        private void OnDeserializedMethod(StreamingContext context)
        {
            // The same null guard protects RecordInitiators when the data predates this field.
            if (RecordInitiators == null)
            {
                RecordInitiators = new List<Tuple<RecordInitiatorTypes, DateTime>>();
            }

        }

        [OptionalField]
        public List<Tuple<RecordInitiatorTypes, DateTime>> RecordInitiators = new List<Tuple<RecordInitiatorTypes, DateTime>>();

    }
}
