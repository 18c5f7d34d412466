using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Gardalor;

/// <summary>
/// Парсер видеопотоков от IP-камер (HTTP)
/// </summary>
public class BufferedFrameReader
{
    /// <summary>
    /// Accumulates bytes read from the camera's HTTP stream. frameStart marks where the current
    /// frame begins, and bufferFilled marks the end of valid data.
    /// </summary>
    protected Stream stream;
    protected byte[] buffer;
    /// <summary>
    /// A hard limit of 300 MiB. Growth past it is treated as a broken stream, and EnsureCapacity
    /// throws.
    /// </summary>
    protected const int MaxBufferSize = 300 * 1024 * 1024;
    protected int contentLengthHeaderLength;
    protected const int ReadChunkSize = 100 * 1024;
    protected int bufferFilled;
    protected int lastReadCount;
    protected int frameStart;
    protected readonly Regex digitsRegex = new Regex(@"\d+");
    protected readonly Regex timestampRegex = new Regex(@"\d*.\d*.\d* \d*:\d*:\d*");
    protected int bufferCapacity = 262144;

    /// <summary>
    /// Создаёт парсер видеопотоков
    /// </summary>
    /// <param name="streamIn">Поток данных</param>
    public BufferedFrameReader(Stream streamIn)
    {
        stream = streamIn;
        buffer = new byte[bufferCapacity];
        lastReadCount = 0;
        bufferFilled = 0;
        frameStart = 0;
        contentLengthHeaderLength = "Content-Length".Length;
    }

    /// <summary>
    /// Записывает в буфер указанное количество байт из потока
    /// </summary>
    /// <param name="count">Количество байт для записи</param>
    public int ReadFromStream(int count)
    {
        // Growing the buffer first guarantees that stream.Read has room for count bytes at
        // bufferFilled.
        EnsureCapacity(count);
        // Read may return fewer than count bytes, or 0 at the end of the stream. Only the actual
        // count is added.
        int currentLen = stream.Read(buffer, bufferFilled, count);
        bufferFilled += currentLen;
        // Holds the number of bytes gathered since the current frame started, not the size of this
        // single read.
        lastReadCount = bufferFilled - frameStart;
        return currentLen;
    }

    /// <summary>
    /// Проверяет и увеличивает размер буфера, если это необходимо
    /// </summary>
    /// <param name="count">Количество байт для записи в буфер</param>
    public bool EnsureCapacity(int count)
    {
        // Returns true only if the buffer was enlarged. Each pass grows the buffer by count bytes.
        // For example, with a capacity of 262144, 262000 bytes filled and a count of 102400, one
        // pass gives 364544.
        if (bufferCapacity - bufferFilled < count)
        {
            while (bufferCapacity - bufferFilled < count)
            {
                // The check runs before resizing, so the capacity can pass MaxBufferSize by up to
                // one step before the throw.
                if (bufferCapacity > MaxBufferSize)
                {
                    throw new Exception("Буффер кадров достиг " + bufferCapacity + " б (камера шлёт неверные данные)");
                }
                Array.Resize<byte>(ref buffer, bufferCapacity + count);
                bufferCapacity += count;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Проверяет и увеличивает размер буфера, если это необходимо
    /// </summary>
    /// <param name="buff">Передаваемый буфер</param>
    /// <param name="docSize">Общий размер буфера</param>
    /// <param name="currentLen">Необходимое количество байт для записи в буфер</param>
    /// <param name="addSize">Шаг, на который увеличивается буфер</param>
    public void EnsureCapacity(ref byte[] buff, int docSize, int currentLen, int addSize)
    {
        while (docSize - currentLen < addSize)
        {
            if (docSize > MaxBufferSize)
            {
                throw new Exception("Буффер кадров достиг " + docSize.ToString(CultureInfo.InvariantCulture) + " б (камера шлёт неверные данные)");
            }
            Array.Resize<byte>(ref buff, docSize + addSize);
            docSize += addSize;
        }
    }

    /// <summary>
    /// Предоставляет буфер кадра для повторного использования. Базовая реализация буфера не предоставляет.
    /// </summary>
    public virtual ReusableArray<byte> GetReusableFrameBuffer()
    {
        // Null means this reader has no reusable buffer, and callers must allocate their own.
        return null;
    }
}
