using System;
using System.Collections.Generic;

namespace Gardalor.Sound
{
    /// <summary>
    /// Cuts a stream of bytes into blocks of Granularity bytes: what is left over waits for the
    /// next data.
    /// </summary>
    public class BlocksReader
    {
        private byte[] _rest = new byte[0];

        public BlocksReader(int granularity)
        {
            if (granularity <= 0)
                throw new ArgumentOutOfRangeException("granularity");
            Granularity = granularity;
        }

        public int Granularity { get; private set; }

        /// <summary>
        /// The whole blocks that the data completes; null when it completes none.
        /// </summary>
        public byte[][] ProcessDataBlockByBlock(byte[] data)
        {
            var all = new byte[_rest.Length + data.Length];
            Buffer.BlockCopy(_rest, 0, all, 0, _rest.Length);
            Buffer.BlockCopy(data, 0, all, _rest.Length, data.Length);

            int count = all.Length / Granularity;
            var blocks = new List<byte[]>(count);
            for (int i = 0; i < count; i++)
            {
                var block = new byte[Granularity];
                Buffer.BlockCopy(all, i * Granularity, block, 0, Granularity);
                blocks.Add(block);
            }

            _rest = new byte[all.Length - count * Granularity];
            Buffer.BlockCopy(all, count * Granularity, _rest, 0, _rest.Length);
            return count == 0 ? null : blocks.ToArray();
        }
    }
}
