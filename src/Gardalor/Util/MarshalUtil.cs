/*
 * Copies ints, single bytes and byte arrays between managed arrays and unmanaged memory via
 * Marshal.Copy, with BitConverter and so the machine's byte order. Fixed-size reads go through
 * per-thread scratch buffers, so repeated reads allocate nothing.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Gardalor.Util
{
    public static class MarshalUtil
    {
        public const int BytesSizeHeaderLength = sizeof(int);

        private static readonly ThreadLocal<byte[]> ReadInt32BytesThreadLocal = new ThreadLocal<byte[]>(() => new byte[4]);
        private static readonly ThreadLocal<byte[]> ReadByteThreadLocal = new ThreadLocal<byte[]>(() => new byte[1]);

        public static void WriteBytesWithSizeHeader(byte[] fromBytes, int fromOffset, IntPtr toPtr, int length)
        {
            // Layout is a 4-byte length then the payload, so the target needs length + 4 bytes:
            // for 10 bytes, the length sits at offset 0 and the data at offsets 4 to 13.
            var lengthBytes = BitConverter.GetBytes(length);
            Marshal.Copy(lengthBytes, 0, toPtr, BytesSizeHeaderLength);
            Marshal.Copy(fromBytes, fromOffset, toPtr + BytesSizeHeaderLength, length);
        }

        public static void WriteInt32(int value, IntPtr toPtr)
        {
            var bytes = BitConverter.GetBytes(value);
            Marshal.Copy(bytes, 0, toPtr, sizeof(int));
        }

        public static void WriteBytes(byte[] source, IntPtr destination)
        {
            Marshal.Copy(source, 0, destination, source.Length);
        }

        public static int ReadInt32(IntPtr fromPtr)
        {
            var bytes = ReadBytesInternal(fromPtr, ReadInt32BytesThreadLocal);

            return BitConverter.ToInt32(bytes, 0);
        }

        public static byte ReadByte(IntPtr fromPtr)
        {
            var bytes = ReadBytesInternal(fromPtr, ReadByteThreadLocal);

            return bytes[0];
        }

        public static void ReadBytes(IntPtr fromPtr, byte[] toBytes, int toOffset, int length)
        {
            Marshal.Copy(fromPtr, toBytes, toOffset, length);
        }

        /// <summary>
        /// Returns the thread's cached buffer itself, so its contents stay valid only until the
        /// next read on the same thread; callers decode it at once.
        /// </summary>
        private static byte[] ReadBytesInternal(IntPtr fromPtr, ThreadLocal<byte[]> threadLocalCache)
        {
            var bytesCache = threadLocalCache.Value;
            Marshal.Copy(fromPtr, bytesCache, 0, bytesCache.Length);
            return bytesCache;
        }
    }
}
