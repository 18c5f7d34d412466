using System;

namespace Gardalor
{
    [Serializable]
    [GardalorSerializable]
    public class LargePayloadWrapper
    {
        /// <summary>
        /// Number of pieces a large payload is split into.
        /// </summary>
        public readonly int PiecesCount;

        public LargePayloadWrapper(int piecesCount)
        {
            PiecesCount = piecesCount;
        }
    }
}
