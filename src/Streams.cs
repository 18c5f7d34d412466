/*
 * Splits a byte stream into frames, each made of CRLF-terminated header lines, an empty line and a
 * body whose size comes from a Content-Length or DataLen header. BufferedFrameReader owns one
 * growable byte buffer with three cursors: readPosition marks the first unconsumed byte,
 * bufferFilled the end of data read from the stream, and available is recomputed as their
 * difference whenever either moves. Both derived readers loop in ReadFrame: parse the header once
 * enough bytes are buffered, read more from the stream until the whole body is present, and
 * compact unconsumed bytes to the front when free space drops below one read chunk. Once the body
 * is present they copy it out and advance past it. HeaderFrameReader also captures BinaryTimestamp
 * and QueryId headers, while PooledFrameReader can place bodies in pooled storage instead of fresh
 * arrays.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Text.RegularExpressions;
using Gardalor;

// ReSharper disable once CheckNamespace
public class HeaderFrameReader:BufferedFrameReader //CRequestParser
{
    /// <summary>
    /// True once a full header has been parsed and its body not yet returned; ReadFrame clears it
    /// right after copying the body out.
    /// </summary>
    private bool headerParsed;
    private string contentType;
    /// <summary>
    /// -1 means unknown; ParseHeader reports success only when this is positive.
    /// </summary>
    private int contentLength;
    /// <summary>
    /// timestamp, binaryTimestamp and queryId are never cleared between frames, so a frame lacking
    /// these headers keeps the values from an earlier frame.
    /// </summary>
    private string timestamp;
    private string binaryTimestamp;
    private string queryId;

    public HeaderFrameReader(Stream stream):base(stream)
    {
        headerParsed = false;
        contentLength = -1;
        contentType = string.Empty;
    }

    /// <summary>
    /// Scans forward from readPosition for CRLF-terminated lines, records recognised header values,
    /// and stops at the first empty line seen while contentLength is positive. On success
    /// readPosition moves to the first body byte; on failure readPosition stays put, so the whole
    /// header is rescanned after more data arrives, and contentLength returns to -1.
    /// </summary>
    private bool ParseHeader()
    {
        bool flag = false;
        // num is the candidate '\r' index, j the byte after it, and i the start of the current
        // line.
        int num = readPosition;
        int i = num;
        int j = num + 1;

        while (!flag && j < bufferFilled)
        {
            if (Buffer[num] == '\r' && Buffer[j] == '\n')
            {
                // The line text excludes its CRLF, so two CRLF pairs in a row yield "".
                string text = Encoding.ASCII.GetString(Buffer, i, num - i);
                i = j + 1;
                // Names match by case-insensitive prefix; Content-Length and DataLen both set
                // contentLength, and whichever line comes later wins.
                if (text.StartsWith("content-length", StringComparison.OrdinalIgnoreCase))
                {
                    // Takes the first digit run, e.g. "Content-Length: 1234" gives 1234; a run too
                    // large for int makes int.Parse throw OverflowException.
                    var match = DigitsRegex.Match(text);
                    if (match != System.Text.RegularExpressions.Match.Empty)
                    {
                        contentLength = int.Parse(match.Value);
                    }
                }
                if (text.StartsWith("DataLen", StringComparison.OrdinalIgnoreCase))
                {
                    var match = DigitsRegex.Match(text);
                    if (match != System.Text.RegularExpressions.Match.Empty)
                    {
                        contentLength = int.Parse(match.Value);
                    }
                }
                if (text.StartsWith("content-type", StringComparison.OrdinalIgnoreCase))
                {
                    // Only the text between the first and second colon is kept, so a value
                    // containing ':' is cut there.
                    string[] array = text.Split(':');
                    if (array.Length > 1)
                    {
                        contentType = array[1].Trim();
                    }
                }

                if (text.StartsWith("timestamp", StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        // The dots in this pattern match any character; with no match, ToString
                        // yields an empty string.
                        var match = TimestampRegex.Match(text);
                        timestamp = match.ToString();
                    }
                    catch (Exception ex)
                    {
                        LogHost.LogException(ex, "main parser kdfdfk");
                    }
                }
                
                if (text.StartsWith("BinaryTimestamp", StringComparison.OrdinalIgnoreCase))
                {
                    string[] array = text.Split(':');
                    if (array.Length > 1)
                    {
                        binaryTimestamp = array[1].Trim();
                    }
                }
                if (text.StartsWith("QueryId", StringComparison.OrdinalIgnoreCase))
                {
                    string[] array = text.Split(':');
                    if (array.Length > 1)
                    {
                        queryId = array[1].Trim();
                    }
                }
                // An empty line seen before any positive length does not end the scan; it goes on
                // to the next CRLF.
                flag = text == "" && contentLength>0;
            }
            // Stepping one byte at a time tests every adjacent pair; when flag was just set, j
            // ends one past the '\n', so a final CRLF at index k gives readPosition k+2.
            num = j;
            j++;
        }

        if (flag)
        {
            readPosition = j;
            available = bufferFilled - readPosition;
        }
        else
        {
            contentLength = -1;
        }
        return flag;
    }

    /// <summary>
    /// Returns the next body as a new ReusableArray, or null when the stream reaches its end before
    /// a whole frame is buffered.
    /// </summary>
    public override ReusableArray<byte> ReadFrame()
    {
        ReusableArray<byte> array = null;
        contentLength = -1;
        contentType = string.Empty;
        while (array == null)
        {
            // Tested first so a body already sitting in the buffer is returned without another
            // stream read.
            if (available >= contentLength && headerParsed)
            {
                array = new ReusableArray<byte>(new byte[contentLength]);
                System.Buffer.BlockCopy(Buffer, readPosition, array.Data, array.Offset, contentLength);
                readPosition += contentLength;
                available = bufferFilled - readPosition;
                headerParsed = false;
                return array;
            }
            // Parsing waits until more than "Content-Length".Length bytes are unconsumed.
            if (available > ContentLengthHeaderLength && !headerParsed)
            {
                headerParsed = ParseHeader();
            }
            if (!headerParsed || available < contentLength)
            {
                // Compacts when free space is under one chunk: with capacity 262144, bufferFilled
                // 200000 and readPosition 150000, the 50000 unconsumed bytes move to index 0,
                // leaving 212144 bytes free.
                if (BufferCapacity - bufferFilled < MinReadChunk)
                {
                    if (available != 0 && readPosition != 0)
                    {
                        if (available + readPosition <= Buffer.Length)
                        {
                            System.Buffer.BlockCopy(Buffer, readPosition, Buffer, 0, available);
                        }
                        else
                        {
                            throw new Exception("Ошибка: " + available + " + " + readPosition + " > " + Buffer.Length);
                        }
                    }
                    readPosition = 0;
                    bufferFilled = available;
                }

                // ReadFromSource may enlarge the buffer first; a result of 0 is treated as end of
                // stream.
                if (ReadFromSource(MinReadChunk) == 0)
                {
                    return null;
                }
            }
        }
        return array;
    }

    /// <summary>
    /// ContentLength and ContentType are reset at the start of every ReadFrame call, so read them
    /// after it returns a frame.
    /// </summary>
    public int ContentLength => contentLength;
    public string ContentType => contentType;
    public string Timestamp => timestamp;
    public string BinaryTimestamp => binaryTimestamp;
    public string QueryId => queryId;
}

/// <summary>
/// Same header parsing and framing as HeaderFrameReader without BinaryTimestamp and QueryId, but
/// outside silent mode each body goes into a ReusableArray drawn from a PooledBufferStorage owned
/// by this reader.
/// </summary>
public class PooledFrameReader:BufferedFrameReader //CResponseParser
{
    private bool headerParsed;
    private string contentType;
    private int contentLength;
    private string timestamp;
    private readonly PooledBufferStorage storage;
    private readonly bool usePool;

    public PooledFrameReader(Stream stream):base(stream)
    {
        headerParsed = false;
        contentLength = -1;
        contentType = string.Empty;
        // In silent mode storage stays null and usePool false, so every frame gets a fresh array.
        if (!AppEnvironment.IsSilentMode)
        {
            usePool = true;
            storage = new PooledBufferStorage(16777216L, 524288);
        }
    }

    /// <summary>
    /// Same scan as HeaderFrameReader.ParseHeader: ends at the first empty line once a positive
    /// length is known and leaves readPosition at the body start.
    /// </summary>
    private bool ParseHeader()
    {
        bool flag = false;
        int num = readPosition;
        int i = num;
        int j = num + 1;

        while (!flag && j < bufferFilled)
        {
            if (Buffer[num] == '\r' && Buffer[j] == '\n')
            {
                string text = Encoding.ASCII.GetString(Buffer, i, num - i);
                i = j + 1;
                if (text.StartsWith("content-length", StringComparison.OrdinalIgnoreCase))
                {
                    var match = DigitsRegex.Match(text);
                    if (match != System.Text.RegularExpressions.Match.Empty)
                    {
                        contentLength = int.Parse(match.Value);
                    }
                }
                if (text.StartsWith("DataLen", StringComparison.OrdinalIgnoreCase))
                {
                    var match = DigitsRegex.Match(text);
                    if (match != System.Text.RegularExpressions.Match.Empty)
                    {
                        contentLength = int.Parse(match.Value);
                    }
                }
                if (text.StartsWith("content-type", StringComparison.OrdinalIgnoreCase))
                {
                    string[] array = text.Split(':');
                    if (array.Length > 1)
                    {
                        contentType = array[1].Trim();
                    }
                }

                if (text.StartsWith("timestamp", StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        var match = TimestampRegex.Match(text);
                        timestamp = match.ToString();
                    }
                    catch (Exception ex)
                    {
                        LogHost.LogException(ex, "main parser kdfdfk");
                    }
                }

                flag = text == "" && contentLength>0;
            }
            num = j;
            j++;
        }

        if (flag)
        {
            readPosition = j;
            available = bufferFilled - readPosition;
        }
        else
        {
            contentLength = -1;
        }
        return flag;
    }

    public override ReusableArray<byte> ReadFrame()
    {
        ReusableArray<byte> array = null;
        contentLength = -1;
        contentType = string.Empty;
        while (array == null)
        {
            if (available >= contentLength && headerParsed)
            {
                if (usePool)
                {
                    // The copy below uses array.Data and array.Offset, so the body lands at the
                    // array's own position inside the pooled storage.
                    array = new ReusableArray<byte>(storage, contentLength);
                }
                else
                {
                    array = new ReusableArray<byte>(new byte[contentLength]);
                }
                System.Buffer.BlockCopy(Buffer, readPosition, array.Data, array.Offset, contentLength);
                readPosition += contentLength;
                available = bufferFilled - readPosition;
                headerParsed = false;
                return array;
            }
            if (available > ContentLengthHeaderLength && !headerParsed)
            {
                headerParsed = ParseHeader();
            }
            if (!headerParsed || available < contentLength)
            {
                if (BufferCapacity - bufferFilled < MinReadChunk)
                {
                    if (available != 0 && readPosition != 0)
                    {
                        if (available + readPosition <= Buffer.Length)
                        {
                            System.Buffer.BlockCopy(Buffer, readPosition, Buffer, 0, available);
                        }
                        else
                        {
                            throw new Exception("Ошибка: " + available.ToString(CultureInfo.InvariantCulture) + " + " + readPosition.ToString(CultureInfo.InvariantCulture) + " > " + Buffer.Length.ToString(CultureInfo.InvariantCulture));
                        }
                    }
                    readPosition = 0;
                    bufferFilled = available;
                }

                if (ReadFromSource(MinReadChunk) == 0)
                {
                    return null;
                }
            }
        }
        return array;
    }

    public int ContentLength => contentLength;
    public string ContentType => contentType;
    public string Timestamp => timestamp;
}

/// <summary>
/// Holds the stream, the growable buffer and the cursors that derived readers move; ReadFrame here
/// returns null and is meant to be overridden.
/// </summary>
public class BufferedFrameReader //CStreamReader
{
    protected Stream Source;

    protected byte[] Buffer;

    /// <summary>
    /// EnsureCapacity throws once the capacity already exceeds this many bytes and more room is
    /// still needed.
    /// </summary>
    protected const int MaxBufferSize = 20971520;

    /// <summary>
    /// Set in the constructor to 14, the length of "Content-Length", and used as the minimum
    /// unconsumed byte count before parsing.
    /// </summary>
    protected int ContentLengthHeaderLength;

    /// <summary>
    /// Number of bytes requested from the stream per read, and the free-space threshold that
    /// triggers compaction.
    /// </summary>
    protected const int MinReadChunk = 102400;

    protected int bufferFilled;

    protected int available;

    protected int readPosition;

    protected readonly Regex DigitsRegex = new Regex(@"\d+");
    protected readonly Regex TimestampRegex = new Regex(@"\d*.\d*.\d* \d*:\d*:\d*");

    /// <summary>
    /// Starts at 262144 and is kept equal to Buffer.Length by EnsureCapacity.
    /// </summary>
    protected int BufferCapacity = 262144;

    public BufferedFrameReader(Stream stream) // ctor
    {
        Source = stream;
        Buffer = new byte[BufferCapacity];
        readPosition = 0;
        bufferFilled = 0;
        available = 0;
        ContentLengthHeaderLength = "Content-Length".Length;
    }

    /// <summary>
    /// Appends at most count bytes at bufferFilled, updates both cursors, and returns what
    /// Stream.Read returned.
    /// </summary>
    public int ReadFromSource(int count)
    {
        EnsureCapacity(count);
        int num = Source.Read(Buffer, bufferFilled, count);
        bufferFilled += num;
        available = bufferFilled - readPosition;
        return num;
    }

    /// <summary>
    /// Grows by count per step; with capacity 262144, 200000 filled and count 102400, free space
    /// 62144 is short, so the buffer becomes 364544 bytes. The limit is checked before resizing, so
    /// capacity can pass MaxBufferSize by up to count.
    /// </summary>
    public void EnsureCapacity(int count)
    {
        while (BufferCapacity - bufferFilled < count)
        {
            if (BufferCapacity > MaxBufferSize)
            {
                throw new Exception("Буффер кадров достиг " + BufferCapacity + " б (камера шлёт неверные данные)");
            }
            Array.Resize(ref Buffer, BufferCapacity + count);
            BufferCapacity += count;
        }
    }

    /// <summary>
    /// Works on the array passed in; capacity and filled are by value, so only the resized array
    /// reaches the caller.
    /// </summary>
    public void EnsureCapacity(ref byte[] buffer, int capacity, int filled, int count)
    {
        while (capacity - filled < count)
        {
            if (capacity > MaxBufferSize)
            {
                throw new Exception("Буффер кадров достиг " + capacity.ToString(CultureInfo.InvariantCulture) + " б (камера шлёт неверные данные)");
            }
            Array.Resize(ref buffer, capacity + count);
            capacity += count;
        }
    }

    public virtual ReusableArray<byte> ReadFrame()
    {
        return null;
    }
}
