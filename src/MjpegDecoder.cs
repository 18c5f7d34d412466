/*
 * Reads header-prefixed frames from a Stream into one growable byte buffer and cuts the stream
 * into separate frame bodies. BufferedStreamReader owns the buffer and three counters:
 * BytesBuffered is where the next read lands, ReadOffset is where unread data starts, and
 * BytesRemaining is the difference between them. FrameStreamReader.ReadFrame runs a loop that
 * parses a header block with ParseHeader and reads more chunks until the body size given by
 * Content-Length or DataLen is buffered. It then copies that body out and moves ReadOffset past
 * it. When free space runs short, unread bytes are first moved to the start of the buffer, and
 * only then is the buffer enlarged.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

public class BufferedStreamReader
{
    protected Stream InputStream;
    protected byte[] Buffer;
    /// <summary>
    /// Growth limit of 314572800 bytes (300 MiB). EnsureCapacity throws only once the capacity is
    /// already above it, so the final size can pass it by one growth step.
    /// </summary>
    protected const int MaxBufferLength = 314572800;
    /// <summary>
    /// Set to 14, the length of "Content-Length". ReadFrame only tries to parse a header when more
    /// unread bytes than this are buffered.
    /// </summary>
    protected int ContentLengthKeyLength;
    /// <summary>
    /// First read size per chunk in ReadFrame (100 KiB). It doubles each time a read forced the
    /// buffer to grow.
    /// </summary>
    protected const int InitialReadSize = 102400;

    protected int BytesBuffered; // позиция до которой читали кадр с камеры
    protected int BytesRemaining; // сколько осталось считать
    protected int ReadOffset;
    protected readonly Regex NumberRegex = new Regex(@"\d+");
    /// <summary>
    /// The dots match any character, so other separators also match. When nothing matches, the
    /// result is an empty string.
    /// </summary>
    protected readonly Regex TimestampRegex = new Regex(@"\d*.\d*.\d* \d*:\d*:\d*");
    /// <summary>
    /// Mirrors Buffer.Length, starting at 262144 bytes. EnsureCapacity keeps the two equal when it
    /// resizes.
    /// </summary>
    protected int BufferCapacity = 0x40000;

    public BufferedStreamReader(Stream stream)
    {
        InputStream = stream;
        Buffer = new byte[BufferCapacity];

        ReadOffset = 0;

        BytesBuffered = 0;
        BytesRemaining = 0;

        ContentLengthKeyLength = "Content-Length".Length;
    }

    /// <summary>
    /// Grows the buffer if needed, then makes one Stream.Read into the space after BytesBuffered.
    /// The stream may return fewer than count bytes, and 0 means end of stream.
    /// </summary>
    public int ReadChunk(int count)
    {
        EnsureCapacity(count);

        int lastRead = InputStream.Read(Buffer, BytesBuffered, count);

        BytesBuffered += lastRead;
        BytesRemaining = BytesBuffered - ReadOffset;

        return lastRead;
    }

    /// <summary>
    /// Returns true when it had to enlarge the buffer, and ReadFrame uses that to double its read
    /// step. The loop returns on its first pass, which is enough because the new free space is the
    /// old free space plus count. Example: capacity 262144, buffered 200000, count 102400 gives
    /// free 62144, which is less than 102400, so the capacity becomes 364544.
    /// </summary>
    public bool EnsureCapacity(int count)
    {
        while ((BufferCapacity - BytesBuffered) < count)
        {
            if (BufferCapacity > MaxBufferLength)
                throw new Exception("Buffer frames reached " + BufferCapacity + " B (camera shut incorrect data)");

            // то уже не помещается!
            Array.Resize(ref Buffer, BufferCapacity + count);
            BufferCapacity += count;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Grows the caller's array in steps of requestLength and raises the local arrayIndex each
    /// time, until arrayIndex - length reaches requestLength. The new arrayIndex is not passed
    /// back.
    /// </summary>
    public void EnsureCapacity(ref byte[] buf, int arrayIndex, int length, int requestLength)
    {
        while ((arrayIndex - length) < requestLength)
        {
            // то уже не помещается!

            if (arrayIndex > MaxBufferLength)
                throw new Exception("Buffer frames reached " + arrayIndex.ToString(CultureInfo.InvariantCulture) + " B (camera shut incorrect data)");

            Array.Resize(ref buf, arrayIndex + requestLength);

            arrayIndex += requestLength;
        }
    }

    /// <summary>
    /// The base class yields no frames; FrameStreamReader overrides this.
    /// </summary>
    public virtual Gardalor.ReusableArray<byte> ReadFrame()
    {
        return null;
    }
}

/// <summary>
/// Класс, который декодирует исходный поток и возвращает полученные картинки в виде массивов байтов
/// </summary>
public class FrameStreamReader :
BufferedStreamReader
{
    // Флаг, сигнализирующий о завершении блока параметров кадра
    private bool headerParsed;
    private string contentType;
    /// <summary>
    /// Body size from Content-Length or DataLen; -1 means it is not known yet.
    /// </summary>
    private int contentLength;

    // метка времени фрейма
    private string timestamp;


    private readonly PooledBufferStorage bufferStorage; // динамическая оперативка, только на сервере

    /// <summary>
    /// Chooses whether ReadFrame allocates frames from bufferStorage or as fresh arrays.
    /// </summary>
    private readonly bool usePooledStorage;


    /// <summary>
    /// Конструктор, принимающий поток со входящими данными
    /// </summary>
    /// <param name="stream"></param>
    public FrameStreamReader(Stream stream)
        : base(stream)
    {
        headerParsed = false;
        contentLength = -1;
        contentType = string.Empty;

        if (!AppEnvironment.IsSilentMode)
        {
            usePooledStorage = true;
            bufferStorage = new PooledBufferStorage(16L << 20, 512 << 10);
        }
    }

    /// <summary>
    /// Декодирование блока, в котором хранится информация о фрейме
    /// </summary>
    private bool ParseHeader()
    {
        // Scans unread bytes from ReadOffset for CRLF-terminated lines. Example: "Content-Length:
        // 1234\r\n\r\n" sets contentLength to 1234 at the first line end and finishes on the empty
        // line, which leaves ReadOffset at the first body byte.
        bool done = false;

        int blockStartIndex = ReadOffset;
        int lineStartIndex = blockStartIndex;

        // blockStartIndex trails i by one, so each check looks for a \r followed by a \n.
        for (int i = blockStartIndex + 1; (!done) && (i < BytesBuffered); i++)
        {
            if (Buffer[blockStartIndex] == '\r' && Buffer[i] == '\n') //Line found
            {
                string line = System.Text.Encoding.ASCII.GetString(Buffer, lineStartIndex, blockStartIndex - lineStartIndex);
                lineStartIndex = i + 1;

                // Only the first run of digits counts, and a number too large for int makes
                // Int32.Parse throw. If both length headers appear, the later line wins.
                if (line.StartsWith("content-length", StringComparison.OrdinalIgnoreCase))
                {
                    Match match = NumberRegex.Match(line);
                    if (match != Match.Empty)
                    {
                        contentLength = Int32.Parse(match.Value);
                    }
                }
                if (line.StartsWith("DataLen", StringComparison.OrdinalIgnoreCase))
                {
                    Match match = NumberRegex.Match(line);
                    if (match != Match.Empty)
                    {
                        contentLength = Int32.Parse(match.Value);
                    }
                }
                if (line.StartsWith("content-type", StringComparison.OrdinalIgnoreCase))
                {
                    // Only the text between the first and second colon is kept, so a value that
                    // contains a colon is cut short.
                    string[] parts = line.Split(':');
                    if (parts.Length > 1)
                    {
                        contentType = parts[1].Trim();
                    }

                }

                // timestamp is never reset, so a frame without this header keeps the previous
                // value.
                if (line.StartsWith("timestamp", StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        Match match = TimestampRegex.Match(line);
                        timestamp = match.ToString();
                    }
                    catch (Exception ex)
                    {
                        LogHost.LogException(ex, "main parser kdfdfk");
                    }
                }

                // An empty line seen before any positive length, such as a blank line before a
                // boundary, does not end the block.
                done = ((line == "") && (contentLength > 0));
            }
            blockStartIndex = i;
        }

        if (done)
        {
            ReadOffset = lineStartIndex;
            BytesRemaining = BytesBuffered - ReadOffset;
        }
        else
        {
            // ReadOffset stays put here, so the whole block is parsed again from its start once
            // more data arrives.
            contentLength = -1;
        }

        return done;
    }


    // Возвращает очередной кадр из потока.
    // Если поток закончился, то возвращается NULL
    public override Gardalor.ReusableArray<byte> ReadFrame()
    {
        Gardalor.ReusableArray<byte> buffer = null;
        int readStep = InitialReadSize;

        contentLength = -1;
        contentType = string.Empty;

        while (buffer == null)
        {
            // Once the whole body is buffered, it is copied out and ReadOffset moves to the next
            // frame's header. Clearing headerParsed makes the next call parse a new header.
            if ((BytesRemaining >= contentLength) && headerParsed)
            {
                // то уже есть в массиве!
                if (usePooledStorage)
                {
                    buffer = new Gardalor.ReusableArray<byte>(bufferStorage, contentLength);
                }
                else
                {
                    buffer = new Gardalor.ReusableArray<byte>(new byte[contentLength]);
                }
                System.Buffer.BlockCopy(Buffer, ReadOffset, buffer.Data, buffer.Offset, contentLength);

                ReadOffset += contentLength;
                BytesRemaining = BytesBuffered - ReadOffset;

                headerParsed = false;
                return buffer;
            }

            if (BytesRemaining > ContentLengthKeyLength)
            {
                if (!headerParsed)
                    headerParsed = ParseHeader();
            }

            if ((!headerParsed) || (BytesRemaining < contentLength))
            {
                // Before growing, the consumed prefix is reclaimed: unread bytes move to index 0
                // and the counters shift with them. If nothing is unread, the buffer simply
                // restarts empty.
                if ((BufferCapacity - BytesBuffered) < readStep)
                {
                    if (BytesRemaining != 0 && ReadOffset != 0)
                    {
                        if ((BytesRemaining + ReadOffset) <= Buffer.Length)
                            System.Buffer.BlockCopy(Buffer, ReadOffset, Buffer, 0, BytesRemaining);
                        else
                            throw new Exception("Mistake: " + BytesRemaining.ToString(CultureInfo.InvariantCulture) + " + " + ReadOffset.ToString(CultureInfo.InvariantCulture) + " > " + Buffer.Length.ToString(CultureInfo.InvariantCulture));
                    }

                    ReadOffset = 0;
                    BytesBuffered = BytesRemaining;
                }

                bool increaseStep = EnsureCapacity(readStep);
                // A read of zero bytes means the stream has ended. Any partial frame is dropped
                // and null is returned.
                if (ReadChunk(readStep) == 0)
                    return null;

                // The step grows only after a buffer growth and stops at 52428800, which is 102400
                // × 512.
                if (increaseStep && readStep < 52428800)
                {
                    readStep *= 2;
                }
            }
        }

        return buffer;
    }

    /// <summary>
    /// Holds values from the last parsed header, so after ReadFrame returns they describe that
    /// frame.
    /// </summary>
    public int ContentLength => contentLength;

    public string ContentType
    {
        get
        {
            return contentType;
        }
    }

    public string TimeStamp
    {
        get
        {
            return timestamp;
        }
    }
}
