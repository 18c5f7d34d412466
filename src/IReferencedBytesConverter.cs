/*
 * Converts byte data, as referenced bytes or plain arrays, and decodes encoded bytes.
 */
using Gardalor;

public interface IReferencedBytesConverter
{
    IReferencedBytes ConvertReferencedBytes(IReferencedBytes data);
    byte[] ConvertBytes(byte[] data);
    byte[] DecodeBytes(byte[] encodedData);
}
