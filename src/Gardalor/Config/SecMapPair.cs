using System;

namespace Gardalor.Config
{
    /// <summary>
    /// Pairs a map with an integer index and is serialized with the settings.
    /// </summary>
    [GardalorSerializable]
    [Serializable]
    public class SecMapPair
    {
        public SecMap secMap;
        public int index;

        public SecMapPair(SecMap secMap, int index)
        {
            this.secMap = secMap;
            this.index = index;
        }
    }
}
