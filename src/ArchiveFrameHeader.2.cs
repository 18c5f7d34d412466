/*
 * Converts a fixed-size archive frame header to and from bytes. SerializeHeader writes the fields
 * into a new HeaderSize-byte buffer in a fixed order, and DeserializeHeader reads them back in the
 * same order from any offset of a byte array, so the two methods must change together. A null
 * reference position or own position is written as ArchivePos.Empty, and a stored position whose
 * FileId is Guid.Empty is read back as null. Both methods log exceptions and signal failure by
 * returning null or false.
 */
using System;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;

public class ArchiveFrameHeader
{
    /// <summary>
    /// Размер заголовка кадра в байтах
    /// </summary>
    public static int HeaderSize = 112;

    public FrameId frameId;
    public Guid sourceId;
    public DateTime timeStamp;
    public FrameTypes frameType;
    public FrameEncodingFormats encodingFormat;
    /// <summary>
    /// Размер данных кадра, включая дополнительные данные
    /// </summary>
    public int payloadLength;
    /// <summary>
    /// Размер дополнительных данных кадра
    /// </summary>
    public int additionalDataLength;

    /// <summary>
    /// Position of this frame's record, stored after payloadLength; written as ArchivePos.Empty
    /// when null.
    /// </summary>
    public ArchivePos ArchivePos;

    /// <summary>
    /// Stored first in the header; null means no reference position.
    /// </summary>
    public ArchivePos RefArchivePos;

    public ReusableArray<byte> SerializeHeader()
    {
        try
        {
            var result = new ReusableArray<byte>(new byte[HeaderSize]);
            // Fields are written from result.Offset onward in the order DeserializeHeader reads
            // them, and each write advances offset by that field's width.
            var offset = result.Offset;

            if (RefArchivePos == null)
            {
                Buffer.BlockCopy(ArchivePos.Empty.ToByteArray(), 0, result.Data, offset, ArchivePos.Len);
            }
            else
            {
                Buffer.BlockCopy(RefArchivePos.ToByteArray(), 0, result.Data, offset, ArchivePos.Len);
            }
            offset += ArchivePos.Len;

            // BitConverter uses the machine's byte order, so writer and reader must share the same
            // endianness.
            Buffer.BlockCopy(BitConverter.GetBytes(payloadLength), 0, result.Data, offset, 4);
            offset += 4;

            if (ArchivePos == null)
            {
                Buffer.BlockCopy(ArchivePos.Empty.ToByteArray(), 0, result.Data, offset, ArchivePos.Len);
            }
            else
            {
                Buffer.BlockCopy(ArchivePos.ToByteArray(), 0, result.Data, offset, ArchivePos.Len);
            }
            offset += ArchivePos.Len;

            Buffer.BlockCopy(frameId.ToByteArray(), 0, result.Data, offset, FrameId.Length);
            offset += FrameId.Length;

            Buffer.BlockCopy(sourceId.ToByteArray(), 0, result.Data, offset, 16);
            offset += 16;

            // ToBinary encodes the Kind along with the ticks, so DateTime.FromBinary restores
            // both; a Local value is adjusted to the reading machine's time zone.
            Buffer.BlockCopy(BitConverter.GetBytes(timeStamp.ToBinary()), 0, result.Data, offset, 8);
            offset += 8;

            // Enums are stored as their int values, so renumbering FrameTypes or
            // FrameEncodingFormats changes the meaning of stored headers.
            Buffer.BlockCopy(BitConverter.GetBytes((int)frameType), 0, result.Data, offset, 4);
            offset += 4;

            Buffer.BlockCopy(BitConverter.GetBytes((int)encodingFormat), 0, result.Data, offset, 4);
            offset += 4;

            Buffer.BlockCopy(BitConverter.GetBytes(additionalDataLength), 0, result.Data, offset, 4);

            return result;
        }
        catch (System.Threading.ThreadAbortException ex)
        {
            LogHost.LogDebugMessage("fdfgsdffdkgf,dl" + ex.Message);
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Ошибка при преобразовании архивного заголовка в массив байт.");
        }

        // Reached only after a caught exception; WriteToStream treats null as failure and returns
        // 0.
        return null;
    }

    /// <summary>
    /// Заполняет заголовок из массива байт, начиная с указанного смещения.
    /// Если заголовок не удалось разобрать - возвращает false.
    /// </summary>
    public bool DeserializeHeader(byte[] bytes, int offset)
    {
        try
        {
            // BitConverter and Buffer.BlockCopy throw when the array runs out of bytes; those
            // exceptions are caught below and the method returns false.
            var position = offset;
            RefArchivePos = new ArchivePos(bytes, position);
            // A stored position with an empty FileId is treated as no position at all.
            if (RefArchivePos.FileId == Guid.Empty)
            {
                RefArchivePos = null;
            }
            position += ArchivePos.Len;

            payloadLength = BitConverter.ToInt32(bytes, position);
            position += 4;

            ArchivePos = new ArchivePos(bytes, position);
            if (ArchivePos.FileId == Guid.Empty)
            {
                ArchivePos = null;
            }
            position += ArchivePos.Len;

            //Заголовок:
            frameId.FromByteArray(bytes, position);
            position += FrameId.Length;

            var sourceBytes = new byte[16];
            Buffer.BlockCopy(bytes, position, sourceBytes, 0, 16);
            // Guid(byte[]) reads the same byte layout that Guid.ToByteArray produced in
            // SerializeHeader.
            sourceId = new Guid(sourceBytes);
            position += 16;

            timeStamp = DateTime.FromBinary(BitConverter.ToInt64(bytes, position));
            position += 8;

            frameType = (FrameTypes)BitConverter.ToInt32(bytes, position);
            position += 4;

            encodingFormat = (FrameEncodingFormats)BitConverter.ToInt32(bytes, position);
            position += 4;

            additionalDataLength = BitConverter.ToInt32(bytes, position);

            return true;
        }
        catch (System.Threading.ThreadAbortException ex)
        {
            LogHost.LogDebugMessage("fdfgsdffdkgf,dl" + ex.Message);
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Ошибка при создани архивного заголовка из потока байт.");
        }

        // Fields assigned before the failure keep their new values, so a false result can leave
        // the header partly overwritten.
        return false;
    }
}
