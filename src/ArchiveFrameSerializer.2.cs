/*
 * Writes and reads one archive frame record: a header of ArchiveFrameHeader.HeaderSize bytes, the
 * frame's main data, then its optional additional data. FillFromFrame copies a frame's identity,
 * type, format and lengths into the header, after which WriteToStream writes the record.
 * ReadFromStream does the reverse, filling the header from the stream and building a new frame
 * through the shared frame factory. Both stream methods return the record's byte count, or 0 on
 * failure, and log exceptions instead of passing them on.
 */
using System;
using System.IO;
using System.Threading;
using Gardalor;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Frames.Video;

/// <summary>
/// Кадр в памятном архиве
/// </summary>
public class ArchiveFrameSerializer
{
    /// <summary>
    /// Размер кадра в памятном архиве не может превышать этого значения, 
    /// иначе будет возвращена ошибка
    /// </summary>
    public const int MaxFrameSize = 10 * 1024 * 1024;

    /// <summary>
    /// Filled by FillFromFrame or ReadFromStream; its two lengths drive both writing and reading.
    /// </summary>
    public ArchiveFrameHeader header;
    public RawFrameWrapper frame;

    /// <summary>
    /// Общий размер записи кадра, включая заголовок
    /// </summary>
    public int TotalLength
    {
        // Example: 1000 bytes of main data and 24 of additional data give payloadLength 1024 and
        // TotalLength 1024 + 112 = 1136.
        get { return header.payloadLength + ArchiveFrameHeader.HeaderSize; }
    }

    /// <summary>
    /// Resolved once when the class is first used and shared by all instances; ReadFromStream
    /// builds frames with it.
    /// </summary>
    private static readonly IFrameFactory frameFactory = ApplicationHost.PluginManager.Resolve<IFrameFactory>();

    public ArchiveFrameSerializer()
    {
        header = new ArchiveFrameHeader();
    }

    /// <summary>
    /// Must run before WriteToStream, which uses both the header and the frame stored here. The
    /// frame's UndecodedRefData must be non-null, since its length is read here.
    /// </summary>
    public void FillFromFrame(RawFrameWrapper fr, Guid srcId)
    {
        if (fr == null) throw new ArgumentNullException("Frame fr");
        frame = fr;
        header.frameId = frame.Id;
        header.sourceId = srcId;
        header.timeStamp = frame.TimeStamp;
        header.frameType = frame.FrameType;
        header.encodingFormat = frame.EncodingFormat;
        // Reset to 0 first so a frame without additional data does not keep a length left from an
        // earlier frame.
        header.additionalDataLength = 0;
        var additionalData = frame.GetAdditionalData();
        if (additionalData != null)
        {
            header.additionalDataLength = additionalData.Length;
        }
        header.payloadLength = frame.UndecodedRefData.Length + header.additionalDataLength;
    }

    /// <summary>
    /// Записывает кадр в файл
    /// </summary>
    /// <param name="stream">Битовый поток для записи</param>
    /// <returns>Размер записанных данных, включая заголовок кадра</returns>
    public int WriteToStream(Stream stream)
    {
        try
        {
            var headerBytes = header.SerializeHeader();
            if (headerBytes == null) 
            {
                return 0;
            }

            // Write order must match ReadFromStream: header, main data, additional data.
            stream.Write(headerBytes.Data, headerBytes.Offset, headerBytes.Length);

            var data = frame.UndecodedRefData;
            if (data == null)
            {
                // By this point the header has already been written to the stream.
                return 0;
            }
            stream.Write(data.Buffer, data.Offset, data.Length);

            var additionalData = frame.GetAdditionalData();
            if (additionalData != null)
            {
                stream.Write(additionalData, 0, additionalData.Length);
            }

            // The count comes from the header lengths set in FillFromFrame, not from the bytes
            // actually written.
            return TotalLength;
        }
        catch (ThreadAbortException ex)
        {
            LogHost.LogDebugMessage("fdfgsdffdkgf,dl" + ex.Message);
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Ошибка при записи архивных данных в поток.");
        }

        return 0;
    }

    /// <summary>
    /// Читает кадр из файла
    /// </summary>
    /// <param name="stream">Битовый поток для чтения</param>
    /// <returns>Размер прочитанных данных, включая заголовок кадра</returns>
    public int ReadFromStream(Stream stream)
    {
        // Sums header, main and additional bytes; equals TotalLength when the whole record is
        // read.
        var totalRead = 0;
        try
        {
            var headerBuffer = new byte[ArchiveFrameHeader.HeaderSize];
            // Stream.Read may return fewer bytes than requested; any short read, including end of
            // stream, ends the method with 0.
            var read = stream.Read(headerBuffer, 0, ArchiveFrameHeader.HeaderSize);
            if (read != ArchiveFrameHeader.HeaderSize)
            {
                return 0;
            }
            totalRead += read;
            // An all-zero header is rejected as a damaged frame before any parsing.
            if (AppHelpers.IsAllZero(headerBuffer))
            {
                LogHost.LogErrorMessage("Не смог прочитать с диска поврежденный кадр.");
                return 0;
            }

            if (!header.DeserializeHeader(headerBuffer, 0))
            {
                LogHost.LogErrorMessage("Не смог прочитать с диска поврежденный кадр.");
                return 0;
            }
            // Main data length is payloadLength minus additionalDataLength, e.g. 1024 - 24 = 1000.
            // A negative result or one above MaxFrameSize (10485760 bytes) counts as damage and
            // stops before the buffer is allocated.
            read = header.payloadLength - header.additionalDataLength;
            if (read < 0 || read > MaxFrameSize)
            {
                LogHost.LogErrorMessage("Не смог прочитать с диска поврежденный кадр.");
                return 0;
            }
            var payload = new ReusableArray<byte>(new byte[read]);
            read = stream.Read(payload.Data, payload.Offset, payload.Length);
            if (read != payload.Length)
            {
                return 0;
            }

            totalRead += read;

            byte[] additionalData = null;
            if (header.additionalDataLength > 0)	//additionalDataSize
            {
                // Additional data has its own MaxFrameSize limit, checked separately from the main
                // data.
                if (header.additionalDataLength > MaxFrameSize)
                {
                    LogHost.LogErrorMessage("Не смог прочитать с диска поврежденный кадр.");
                    return 0;
                }
                additionalData = new byte[header.additionalDataLength];
                read = stream.Read(additionalData, 0, header.additionalDataLength);
                if (read != header.additionalDataLength)
                {
                    return 0;
                }

                totalRead += read;
            }

            // The frame is built from the main data only; additional data is attached afterwards.
            frame = frameFactory.CreateRawFrame(header.frameType, header.encodingFormat, payload);
            if (additionalData != null)
            {
                frame.SetAdditionalData(additionalData);
            }

            // Runs after the additional data is set because it may swap the wrapped frame object.
            ReplaceNMjpegFrame(additionalData);

            // Id and TimeStamp come from the stored header, while ReceivedTime records the moment
            // of reading in UTC; the stored sourceId is not applied to the frame.
            frame.Id = header.frameId;
            frame.TimeStamp = header.timeStamp;
            frame.ReceivedTime = DateTime.UtcNow;
            return totalRead;
        }
        catch (ThreadAbortException ex)
        {
            LogHost.LogDebugMessage("fdfgsdffdkgf,dl" + ex.Message);
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Ошибка при чтении архивных данных из потока.");
        }

        return 0;
    }

    /// <summary>
    /// If the wrapped frame is a RawNMJPEGFrame with IsNMjpegFrame set, replaces it with a new
    /// RawNMJPEGFrame holding only the same UndecodedRefData, then calls SetAdditionalData again;
    /// any other frame is left unchanged.
    /// </summary>
    private void ReplaceNMjpegFrame(byte[] additionalData)
    {
        var source = frame.Frame as RawNMJPEGFrame;
        if ((source == null) || (!source.IsNMjpegFrame))
        {
            return;
        }

        var replacement = new RawNMJPEGFrame
                    {     
                        UndecodedRefData = source.UndecodedRefData
                    };
        frame.Frame = replacement;
        if (additionalData != null)
        {
            frame.SetAdditionalData(additionalData);
        }
    }
}
