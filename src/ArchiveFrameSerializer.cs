/*
 * Writes one archived frame as a record made of a fixed header, the raw undecoded frame bytes and
 * optional additional data, and reads such a record back into a frame. FillFromFrame must run
 * before WriteTo, because it stores the frame and fills Header, whose undecodedDataLength covers
 * the raw bytes plus the additional bytes. ReadFrom parses the header, reads the raw and
 * additional lengths it names, and has the frame factory service build the frame, replacing both
 * the frame and the Header fields. Errors are logged and reported as a byte count of 0.
 */
using System;
using System.IO;
using System.Threading;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Frames;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Frames.Video;
using Gardalor.Util;

/// <summary>
/// Запись в архиве файлов
/// </summary>
public class ArchiveFrameSerializer
{
    #region Закрытые поля

    /// <summary>
    /// Сервис создания кадров
    /// </summary>
    private readonly IFrameFactoryService frameDecodingService;

    #endregion

    #region Открытые поля

    /// <summary>
    /// Максимальная длина содержимого кадра
    /// </summary>
    public const int MaxFrameDataSize = 10 * 1024 * 1024; //10 MB

    /// <summary>
    /// Заголовок кадра
    /// </summary>
    public ArchiveFrameHeader Header = new ArchiveFrameHeader();

    /// <summary>
    /// Сам кадр
    /// </summary>
    public RawFrameWrapper frame;

    #endregion

    /// <summary>
    /// Полная длина записи
    /// </summary>
    public int TotalLength
    {
        // undecodedDataLength already includes the additional data, so this is the whole record:
        // 1000 raw bytes plus 50 additional bytes give 1050 + 112 = 1162.
        get { return Header.undecodedDataLength + ArchiveFrameHeader.HeaderSize; }
    }

    /// <summary>
    /// Конструктор класса
    /// </summary>
    /// <param name="frameDecoderService">Сервис создания кадров</param>
    public ArchiveFrameSerializer(IFrameFactoryService frameDecoderService)
    {
        // The service is used only by ReadFrom, to create the frame from the bytes it has read.
        if (frameDecoderService == null)
        {
            throw new ArgumentNullException("frameDecodingService");
        }

        frameDecodingService = frameDecoderService;
    }

    #region Открытые методы

    /// <summary>
    /// Заполнить заголовок по кадру
    /// </summary>
    /// <param name="fr">Кадр</param>
    /// <param name="srcId">Идентификатор источника</param>
    public void FillFromFrame(RawFrameWrapper fr, Guid srcId)
    {
        if (fr == null)
        {
            throw new ArgumentNullException("Frame fr");
        }

        frame = fr;
        Header.frameId = frame.Id;
        Header.sourceId = srcId;
        Header.timeStamp = frame.TimeStamp;
        Header.frameType = frame.FrameType;
        Header.encodingFormat = frame.EncodingFormat;
        // This is reset first so that a frame without additional data does not keep the length
        // left by a frame filled earlier.
        Header.additionalDataLength = 0;

        byte[] additionalData = frame.GetAdditionalData();

        if (additionalData != null)
        {
            Header.additionalDataLength = additionalData.Length;
        }

        // The stored length is the sum of raw and additional bytes, for example 1000 + 50 = 1050;
        // ReadFrom subtracts additionalDataLength again to find the raw part.
        Header.undecodedDataLength = frame.UndecodedRefData.Length + Header.additionalDataLength;
    } //FillFromFrame

    /// <summary>
    /// Записать кадр в поток
    /// </summary>
    /// <param name="stm">Поток записи</param>
    /// <returns>Количество записанных байт</returns>
    public int WriteTo(Stream stm)
    {
        try
        {
            // This relies on FillFromFrame having set frame and Header; a null frame throws
            // further down, is caught, and gives 0.
            var headerBuf = Header.ToBytes();

            if (headerBuf == null)
            {
                // A failed header conversion returns before anything is written to the stream.
                return 0;
            }

            stm.Write(headerBuf.Data, headerBuf.Offset, headerBuf.Length);

            IReferencedBytes frBuf = frame.UndecodedRefData;

            if (frBuf == null)
            {
                // The header bytes are already on the stream at this point, yet the result is 0.
                return 0;
            }

            stm.Write(frBuf.Buffer, frBuf.Offset, frBuf.Length);

            // GetAdditionalData is called again here, and its length has to match the one
            // FillFromFrame stored in the header for the record to read back correctly.
            byte[] additionalData = frame.GetAdditionalData();

            if (additionalData != null)
            {
                stm.Write(additionalData, 0, additionalData.Length);
            }

            // The result is the length computed from the header, not a count of the bytes actually
            // written.
            return TotalLength;
        }
        catch (ThreadAbortException exception)
        {
            LogHost.LogMessage("fdfgsdffdkgf,dl" + exception.Message); return 0;
        }
        catch (Exception err)
        {
            LogHost.LogException(err, "Ошибка при записи архивных данных в поток.");
        }

        return 0;
    } //WriteTo

    /// <summary>
    /// Прочитать заголовок кадра
    /// </summary>
    /// <param name="strm">Поток чтения</param>
    /// <returns>Количество прочитанных байт</returns>
    public int ReadFrom(Stream strm)
    {
        int readed = 0;

        try
        {
            // Each part is fetched with a single Read call; a short read, as at end of stream,
            // makes the method return 0 and leaves the stream past the bytes already consumed.
            byte[] headerBuffer = new byte[ArchiveFrameHeader.HeaderSize];

            //header
            int curRead = strm.Read(headerBuffer, 0, ArchiveFrameHeader.HeaderSize);

            if (curRead != ArchiveFrameHeader.HeaderSize)
            {
                return 0;
            }

            readed += curRead;

            // A header that EqualityHelper.IsBytesEmpty reports as empty, or that TryReadHeader
            // cannot parse, is treated as a damaged frame.
            if (EqualityHelper.IsBytesEmpty(headerBuffer) || !Header.TryReadHeader(headerBuffer, 0))
            {
                LogHost.LogErrorMessage("Не смог прочитать с диска поврежденный кадр.");
                return 0;
            }

            //data raw frame
            curRead = Header.undecodedDataLength - Header.additionalDataLength;

            //Check buffer size
            if (curRead < 0 || curRead > MaxFrameDataSize)
            {
                LogHost.LogErrorMessage("Не смог прочитать с диска поврежденный кадр.");
                return 0;
            }

            // The raw length is the header total minus the additional length, for example 1050 -
            // 50 = 1000; values below zero or above MaxFrameDataSize were rejected above, so a
            // damaged header cannot force a huge allocation.
            ReusableArray<byte> rawFrameBuffer = new ReusableArray<byte>(new byte[curRead]);

            curRead = strm.Read(rawFrameBuffer.Data, rawFrameBuffer.Offset, rawFrameBuffer.Length);

            if (curRead != rawFrameBuffer.Length)
            {
                return 0;
            }

            readed += curRead;

            //check for additional
            byte[] additionalData = null;

            // Additional data is read only when its length is positive, and it has the same
            // MaxFrameDataSize limit.
            if (Header.additionalDataLength > 0)
            {
                //Check buffer size
                if (Header.additionalDataLength > MaxFrameDataSize)
                {
                    LogHost.LogErrorMessage("Не смог прочитать с диска поврежденный кадр.");
                    return 0;                        
                }

                additionalData = new byte[Header.additionalDataLength];

                curRead = strm.Read(additionalData, 0, Header.additionalDataLength);

                if (curRead != Header.additionalDataLength)
                {
                    return 0;
                }

                readed += curRead;
            }

            // The frame is built from the type, the encoding and the raw bytes; the additional
            // data is attached afterwards.
            frame = frameDecodingService.CreateRawFrame(
                Header.frameType, Header.encodingFormat, rawFrameBuffer);

            if (additionalData != null)
            {
                frame.SetAdditionalData(additionalData);
            }

            // This runs after SetAdditionalData because it may replace the inner frame, and then
            // it attaches the additional data to the new frame again.
            RetrieveRawNMJpegFrame(additionalData);

            // Id and timestamp come from the header, while ReceivedTime is the moment of reading
            // in UTC rather than a stored value.
            frame.Id = Header.frameId;
            frame.TimeStamp = Header.timeStamp;
            frame.ReceivedTime = DateTime.UtcNow;

            // On success this equals TotalLength for the header just parsed.
            return readed;
        }
        catch (ThreadAbortException exception)
        {
            LogHost.LogMessage("fdfgsdffdkgf,dl" + exception.Message); return 0;
        }
        catch (Exception err)
        {
            LogHost.LogException(err, "Ошибка при чтении архивных данных из потока.");
        }

        return 0;
    } //ReadFrom

    /// <summary>
    /// Пересоздать кадр NMJPEG
    /// </summary>
    /// <param name="additionalData">Дополнительные данные кадра</param>
    private void RetrieveRawNMJpegFrame(byte[] additionalData)
    {
        // Only an inner RawNMJPEGFrame with IsNMjpegFrame set is rebuilt, as a new RawNMJPEGFrame
        // holding the same undecoded bytes; any other frame is left unchanged.
        var nmjpegFrame = frame.Frame as RawNMJPEGFrame;

        if (nmjpegFrame != null && nmjpegFrame.IsNMjpegFrame)
        {
            // Need to recreate frame here because of bad design!
            frame.Frame = new RawNMJPEGFrame { UndecodedRefData = nmjpegFrame.UndecodedRefData };
            
            //Restore additional data
            if (additionalData != null)
            {
                frame.SetAdditionalData(additionalData);
            }                
        }
    } //RetrieveRawNMJpegFrame

    #endregion
} //class ArchiveFrameSerializer
