/*
 * Lays out one archive frame record header as a fixed block of HeaderSize bytes and parses it
 * back. ToBytes writes the end position, undecoded data length, start position, frame id, source
 * id, timestamp, frame type, encoding format and additional-data length in that order, and
 * TryReadHeader reads the same fields at the same offsets and widths, so both methods must always
 * change together. Failures are logged rather than thrown, and callers see them only as a null
 * array or a false result.
 */
using System;
using System.Threading;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Frames;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Вспомогательный класс для преобразования заголовка файла архива в массив байт
/// </summary>
public class ArchiveFrameHeader
{
    /// <summary>
    /// Размер этого заголовка
    /// </summary>
    public static int HeaderSize = 112; //112 - ArchivePos.Len + 4 + ArchivePos.Len + 24 + 16 + 8 + 4 + 4 + 4

    /// <summary>
    /// Идентификатор кадра
    /// </summary>
    public FrameId frameId;

    /// <summary>
    /// Идентификатор источника
    /// </summary>
    public Guid sourceId;

    /// <summary>
    /// Временная метка кадра
    /// </summary>
    public DateTime timeStamp;

    /// <summary>
    /// Тип кадра
    /// </summary>
    public FrameTypes frameType;

    /// <summary>
    /// Метод кодирования
    /// </summary>
    public FrameEncodingFormats encodingFormat;

    /// <summary>
    /// Длина тела кадра
    /// </summary>
    public int undecodedDataLength;

    /// <summary>
    /// Длина доп.данных
    /// </summary>
    public int additionalDataLength;

    /// <summary>
    /// Конечная позиция
    /// </summary>
    public ArchivePos EndPos;

    /// <summary>
    /// Начальная позиция
    /// </summary>
    public ArchivePos StartPos;

    #region Открытые методы

    /// <summary>
    /// Convert ArchiveHeader to byte array
    /// </summary>
    public ReusableArray<byte> ToBytes()
    {
        try
        {
            // The array is exactly HeaderSize bytes long, and writing starts at its Offset rather
            // than at zero, so every copy below is placed relative to that base.
            ReusableArray<byte> resArr = new ReusableArray<byte>(new byte[HeaderSize]);

            //+ArchivePos.Len
            int iOff = resArr.Offset;
            // A missing end position is stored as ArchivePos.Empty so the field still takes
            // ArchivePos.Len bytes and every later field keeps its fixed offset.
            if (EndPos == null)
            {
                Buffer.BlockCopy(ArchivePos.Empty.ToByteArray(), 0, resArr.Data, iOff, ArchivePos.Len);
            }
            else
            {
                Buffer.BlockCopy(EndPos.ToByteArray(), 0, resArr.Data, iOff, ArchivePos.Len);
            }
            iOff += ArchivePos.Len;

            //+4
            Buffer.BlockCopy(BitConverter.GetBytes(undecodedDataLength), 0, resArr.Data, iOff, 4);
            // The length is stored in BitConverter's machine byte order; the other integers and
            // enums below are stored the same way, with the enums first cast to Int32.
            iOff += 4;
            
            //+ArchivePos.Len
            if (StartPos == null)
            {
                // The start position follows the same fixed-width rule as the end position.
                Buffer.BlockCopy(ArchivePos.Empty.ToByteArray(), 0, resArr.Data, iOff, ArchivePos.Len);
            }
            else
            {
                Buffer.BlockCopy(StartPos.ToByteArray(), 0, resArr.Data, iOff, ArchivePos.Len);
            }
            iOff += ArchivePos.Len;
            
            //+24
            Buffer.BlockCopy(frameId.ToByteArray(), 0, resArr.Data, iOff, FrameId.Length);
            iOff += FrameId.Length;
            
            //+16
            Buffer.BlockCopy(sourceId.ToByteArray(), 0, resArr.Data, iOff, 16);
            // After the 16 source id bytes comes the timestamp, stored through DateTime.ToBinary
            // so that FromBinary in TryReadHeader also restores its Kind.
            iOff += 16;
            
            //+8
            Buffer.BlockCopy(BitConverter.GetBytes(timeStamp.ToBinary()), 0, resArr.Data, iOff, 8);
            iOff += 8;
            
            //+4
            Buffer.BlockCopy(BitConverter.GetBytes((Int32)frameType), 0, resArr.Data, iOff, 4);
            iOff += 4;
            
            //+4
            Buffer.BlockCopy(
                BitConverter.GetBytes((Int32)encodingFormat), 0, resArr.Data, iOff, 4);
            iOff += 4;
            
            //+4
            Buffer.BlockCopy(BitConverter.GetBytes(additionalDataLength), 0, resArr.Data, iOff, 4);
            
            // The last field needs no offset advance because nothing follows it in the block.
            return resArr;
        }
        catch (ThreadAbortException exception)
        {
            // A thread abort is logged as a plain message with its text and gives null, like any
            // other failure.
            LogHost.LogMessage("fdfgsdffdkgf,dl" + exception.Message); return null;
        }
        catch (Exception err)
        {
            LogHost.LogException(
                err, "Ошибка при преобразовании архивного заголовка в массив байт.");
        }

        return null;
    } //ToBytes

    /// <summary>
    /// Fill struct from byte array
    /// </summary>
    public bool TryReadHeader(byte[] buff, int off)
    {
        try
        {
            // Offsets advance in the same order and by the same widths as in ToBytes; buff must
            // hold HeaderSize bytes starting at off.
            int iOff = off;

            EndPos = new ArchivePos(buff, iOff);
            // A position whose FileId is Guid.Empty is turned back into null, the same state
            // ToBytes accepts for a missing position.
            if (EndPos.FileId == Guid.Empty)
            {
                EndPos = null;
            }

            iOff += ArchivePos.Len;

            undecodedDataLength = BitConverter.ToInt32(buff, iOff);
            iOff += 4;
            
            StartPos = new ArchivePos(buff, iOff);
            if (StartPos.FileId == Guid.Empty)
            {
                StartPos = null;
            }
            
            iOff += ArchivePos.Len;

            frameId.FromByteArray(buff, iOff);
            iOff += FrameId.Length;

            // The 16 source id bytes are copied into their own array because this Guid constructor
            // takes a whole array.
            byte[] srcIdBuff = new byte[16];
            Buffer.BlockCopy(buff, iOff, srcIdBuff, 0, 16);
            sourceId = new Guid(srcIdBuff);
            iOff += 16;

            timeStamp = DateTime.FromBinary(BitConverter.ToInt64(buff, iOff));
            iOff += 8;

            frameType = (FrameTypes)BitConverter.ToInt32(buff, iOff);
            iOff += 4;

            encodingFormat = (FrameEncodingFormats)BitConverter.ToInt32(buff, iOff);
            iOff += 4;

            additionalDataLength = BitConverter.ToInt32(buff, iOff);

            return true;
        }
        catch (ThreadAbortException exception)
        {
            LogHost.LogMessage("fdfgsdffdkgf,dl" + exception.Message); return false;
        }
        catch (Exception err)
        {
            // A buffer too short for a field makes BitConverter or the copy throw, which lands
            // here and gives false; fields assigned before the failure keep their new values.
            LogHost.LogException(
                err, 
                "Ошибка при создани архивного заголовка из потока байт.");
        }

        return false;
    } //TryReadHeader

    #endregion
} //class ArchiveFrameHeader
