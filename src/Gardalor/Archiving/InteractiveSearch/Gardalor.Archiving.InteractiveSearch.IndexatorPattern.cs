/*
 * Keeps a serialized motion-object index together with a channel, a time stamp and two flags.
 * GetDeserializedIndex turns the stored bytes back into an index object through the plugin host
 * each time it is called.
 */
using System;

namespace Gardalor.Archiving.InteractiveSearch
{
    [Serializable]
    [GardalorSerializable]
    public class IndexatorPattern
    {
        private readonly byte[] _index;
        public bool IsDrawnManually;
        public bool IsStartedCrossCameraPatterns;
        public Guid ChannelId;
        public DateTime TimeStamp;

        public Analysis.MotionObjectIndex GetDeserializedIndex()
        {
            return ApplicationHost.PluginHost.DeserializeMotionObjectIndex(_index);
        }

        public byte[] Index => _index;

        public IndexatorPattern(byte[] index)
        {
            _index = index;
        }
    }
}
