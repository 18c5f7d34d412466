/*
 * Converts between plain byte arrays and ReusableArray<byte>, copying data into fresh arrays.
 */
using System;
using Gardalor;

public static class ReusableArrayExtensions
{
    public static ReusableArray<byte> ToReusableArray(this byte[] bytes)
    {
        return new ReusableArray<byte>(bytes);
    }

    public static byte[] ToByteArray(this ReusableArray<byte> array)
    {
        byte[] result = new byte[array.Length];
        // Only Length bytes starting at Offset are copied.
        Buffer.BlockCopy(array.Data, array.Offset, result, 0, result.Length);
        return result;
    }

    /// <summary>
    /// Example: with Length 10, size 4 copies 4 bytes, while size 16 copies 10 and leaves bytes 10
    /// to 15 zero. A new array is allocated in both cases.
    /// </summary>
    public static ReusableArray<byte> Truncate(this ReusableArray<byte> array, int size)
    {
        byte[] result = new byte[size];
        int count = size;
        if (count > array.Length)
        {
            count = array.Length;
        }

        Buffer.BlockCopy(array.Data, array.Offset, result, 0, count);
        return new ReusableArray<byte>(result, 0, size);
    }
}
