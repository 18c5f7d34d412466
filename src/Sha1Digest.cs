/*
 * Implements the SHA-1 hash over byte arrays. ComputeHash feeds the input to HashData, which
 * splits it into 64-byte blocks and keeps any partial block in a buffer. EndHash appends the
 * padding and bit length, and ProcessBlock mixes each full block into five 32-bit state words. The
 * state is written out big-endian as a 20-byte digest, and Reset then restores the initial state
 * so the instance can be used again.
 */
using System;


public class Sha1Digest
{
    protected internal byte[] HashValue;
    protected int BufferIndex;
    /// <summary>
    /// Holds the current partial block; its first _count mod 64 bytes are pending.
    /// </summary>
    private byte[] _buffer;
    /// <summary>
    /// Total bytes hashed so far, including the padding once EndHash runs.
    /// </summary>
    private long _count;
    /// <summary>
    /// Five running hash words, set by InitializeState and updated after each block.
    /// </summary>
    private uint[] _state;
    /// <summary>
    /// Message schedule: 16 loaded words expanded to 80, reused for every block.
    /// </summary>
    private uint[] _expandedBuffer;
    protected int HashSizeInBits = 160;

    public Sha1Digest()
    {
        _state = new uint[5];
        _buffer = new byte[64];
        _expandedBuffer = new uint[80];
        this.InitializeState();
    }

    /// <summary>
    /// Restores the initial state and wipes the pending block and schedule; HashValue is left as it
    /// is.
    /// </summary>
    public void Reset()
    {
        this.InitializeState();
        Array.Clear(_buffer, 0, _buffer.Length);
        Array.Clear(_expandedBuffer, 0, _expandedBuffer.Length);
    }

    public byte[] ComputeHash(byte[] buffer)
    {
        if (buffer == null)
        {
            throw new ArgumentNullException("buffer");
        }

        this.HashCore(buffer, 0, buffer.Length);
        this.HashValue = this.HashFinal();
        // The digest is cloned so the caller's array is separate from HashValue, and Reset readies
        // the instance for the next input.
        byte[] result =
            (byte[])this.HashValue.Clone();
        this.Reset();

        return result;
    }

    protected void HashCore(byte[] array, int ibStart, int cbSize)
    {
        this.HashData(array, ibStart, cbSize);
    }

    protected byte[] HashFinal()
    {
        return this.EndHash();
    }
    private void InitializeState()
    {
        _count = 0;
        // Standard SHA-1 initial hash values.
        _state[0] = 0x67452301;
        _state[1] = 0xefcdab89;
        _state[2] = 0x98badcfe;
        _state[3] = 0x10325476;
        _state[4] = 0xc3d2e1f0;
    }

    void HashData(byte[] data, int offset, int length)
    {
        unsafe
        {
            // Offset into the pending block, taken before _count grows.
            var bufferPos = (int)(this._count & 63);
            this._count += length;

            // fixed pins the arrays so ProcessBlock can work on raw pointers.
            fixed (uint* statePtr = this._state)
            fixed (byte* bufferPtr = this._buffer)
            fixed (uint* expandedPtr = this._expandedBuffer)
            {
                // Completes a partly filled block first. For example, with 10 bytes pending and
                // 100 new, 54 fill the block and 46 are left.
                if (bufferPos > 0 && (bufferPos + length) >= 64)
                {
                    Buffer.BlockCopy(data, offset, _buffer, bufferPos, 64 - bufferPos);
                    offset += 64 - bufferPos;
                    length -= 64 - bufferPos;
                    ProcessBlock(expandedPtr, statePtr, bufferPtr);
                    bufferPos = 0;
                }
                // Whole 64-byte blocks are copied into the buffer and processed one at a time.
                while (length >= 64)
                {
                    Buffer.BlockCopy(data, offset, _buffer, 0, 64);
                    offset += 64;
                    length -= 64;
                    ProcessBlock(expandedPtr, statePtr, bufferPtr);
                }
                // Leftover bytes wait in the buffer at bufferPos, which is 0 after a completed
                // block; in the example above, 46 bytes go to offset 0.
                if (length > 0)
                {
                    Buffer.BlockCopy(data, offset, _buffer, bufferPos, length);
                }
            }
        }
    }

    byte[] EndHash()
    {
        var digest = new byte[20];

        // Padding runs to a block end and leaves 8 bytes for the length. 3 bytes hashed gives 61,
        // a total of 64. 56 gives 8, too few for the 0x80 byte plus the length, so it becomes 72
        // and the total is 128.
        var padLength = 64 - (int)(this._count & 63);
        if (padLength <= 8)
        {
            padLength += 64;
        }

        var padding = new byte[padLength];
        padding[0] = 0x80;

        // The bit length is taken before HashData adds the padding to _count, and it is written
        // big-endian into the last 8 bytes.
        var bitCount = this._count * 8;
        padding[padLength - 8] = (byte)((bitCount >> 56) & 0xff);
        padding[padLength - 7] = (byte)((bitCount >> 48) & 0xff);
        padding[padLength - 6] = (byte)((bitCount >> 40) & 0xff);
        padding[padLength - 5] = (byte)((bitCount >> 32) & 0xff);
        padding[padLength - 4] = (byte)((bitCount >> 24) & 0xff);
        padding[padLength - 3] = (byte)((bitCount >> 16) & 0xff);
        padding[padLength - 2] = (byte)((bitCount >> 8) & 0xff);
        padding[padLength - 1] = (byte)((bitCount) & 0xff);

        this.HashData(padding, 0, padding.Length);
        // The five state words become the 20-byte digest, most significant byte first.
        StoreBigEndianWords(digest, _state, 5);

        this.HashValue = digest;
        return digest;
    }

    /// <summary>
    /// Loads and expands the block, runs 80 steps in four stages of 20, each with its own round
    /// function and constant, and adds the result into the state. Each loop pass unrolls five steps
    /// and rotates the roles of a to e instead of moving values, rotating one word left by 30 in
    /// place.
    /// </summary>
    static unsafe void ProcessBlock(uint* words, uint* state, byte* block)
    {
        uint a = state[0];
        uint b = state[1];
        uint c = state[2];
        uint d = state[3];
        uint e = state[4];

        LoadBigEndianWords(words, 16, block);

        ExpandBlock(words);

        int i = 0;
        while (i < 20)
        {
            e += ((a << 5) | (a >> 27)) + (d ^ (b & (c ^ d))) + words[i] + 0x5A827999;
            b = (b << 30) | (b >> 2);
            d += ((e << 5) | (e >> 27)) + (c ^ (a & (b ^ c))) + words[i + 1] + 0x5A827999;
            a = (a << 30) | (a >> 2);
            c += ((d << 5) | (d >> 27)) + (b ^ (e & (a ^ b))) + words[i + 2] + 0x5A827999;
            e = (e << 30) | (e >> 2);
            b += ((c << 5) | (c >> 27)) + (a ^ (d & (e ^ a))) + words[i + 3] + 0x5A827999;
            d = (d << 30) | (d >> 2);
            a += ((b << 5) | (b >> 27)) + (e ^ (c & (d ^ e))) + words[i + 4] + 0x5A827999;
            c = (c << 30) | (c >> 2);
            i += 5;
        }
        while (i < 40)
        {
            e += (((a << 5) | (a >> 27)) + (b ^ c ^ d)) + words[i] + 0x6ED9EBA1;
            b = (b << 30) | (b >> 2);
            d += (((e << 5) | (e >> 27)) + (a ^ b ^ c)) + words[i + 1] + 0x6ED9EBA1;
            a = (a << 30) | (a >> 2);
            c += (((d << 5) | (d >> 27)) + (e ^ a ^ b)) + words[i + 2] + 0x6ED9EBA1;
            e = (e << 30) | (e >> 2);
            b += (((c << 5) | (c >> 27)) + (d ^ e ^ a)) + words[i + 3] + 0x6ED9EBA1;
            d = (d << 30) | (d >> 2);
            a += (((b << 5) | (b >> 27)) + (c ^ d ^ e)) + words[i + 4] + 0x6ED9EBA1;
            c = (c << 30) | (c >> 2);
            i += 5;
        }
        while (i < 60)
        {
            e += ((((a << 5) | (a >> 27)) + ((b & c) | (d & (b | c)))) + words[i]) + 0x8F1BBCDC;
            b = (b << 30) | (b >> 2);
            d += ((((e << 5) | (e >> 27)) + ((a & b) | (c & (a | b)))) + words[i + 1]) + 0x8F1BBCDC;
            a = (a << 30) | (a >> 2);
            c += ((((d << 5) | (d >> 27)) + ((e & a) | (b & (e | a)))) + words[i + 2]) + 0x8F1BBCDC;
            e = (e << 30) | (e >> 2);
            b += ((((c << 5) | (c >> 27)) + ((d & e) | (a & (d | e)))) + words[i + 3]) + 0x8F1BBCDC;
            d = (d << 30) | (d >> 2);
            a += ((((b << 5) | (b >> 27)) + ((c & d) | (e & (c | d)))) + words[i + 4]) + 0x8F1BBCDC;
            c = (c << 30) | (c >> 2);
            i += 5;
        }
        while (i < 80)
        {
            e += (((a << 5) | (a >> 27)) + (b ^ c ^ d)) + words[i] + 0xCA62C1D6;
            b = (b << 30) | (b >> 2);
            d += (((e << 5) | (e >> 27)) + (a ^ b ^ c)) + words[i + 1] + 0xCA62C1D6;
            a = (a << 30) | (a >> 2);
            c += (((d << 5) | (d >> 27)) + (e ^ a ^ b)) + words[i + 2] + 0xCA62C1D6;
            e = (e << 30) | (e >> 2);
            b += (((c << 5) | (c >> 27)) + (d ^ e ^ a)) + words[i + 3] + 0xCA62C1D6;
            d = (d << 30) | (d >> 2);
            a += (((b << 5) | (b >> 27)) + (c ^ d ^ e)) + words[i + 4] + 0xCA62C1D6;
            c = (c << 30) | (c >> 2);
            i += 5;
        }

        // Adding into the state chains this block to all the earlier ones.
        state[0] += a;
        state[1] += b;
        state[2] += c;
        state[3] += d;
        state[4] += e;
    }


    /// <summary>
    /// Each word from 16 to 79 is the XOR of words i-3, i-8, i-14 and i-16, rotated left by one
    /// bit.
    /// </summary>
    static unsafe void ExpandBlock(uint* words)
    {
        for (int i = 16; i < 80; i++)
        {
            uint a = words[i - 3] ^ words[i - 8] ^ words[i - 14] ^ words[i - 16];
            words[i] = (a << 1) | (a >> 31);
        }
    }

    /// <summary>
    /// Reads wordCount groups of 4 bytes big-endian, so bytes 01 02 03 04 become 0x01020304.
    /// </summary>
    internal static unsafe void LoadBigEndianWords(uint* words, int wordCount, byte* input)
    {
        int i = 0;
        int j = 0;
        while (i < wordCount)
        {
            words[i] = (((((uint)input[j] << 0x18) | ((uint)input[j + 1] << 0x10)) | ((uint)input[j + 2] << 8)) | input[j + 3]);
            i++;
            j += 4;
        }
    }

    /// <summary>
    /// Does the reverse of LoadBigEndianWords; output must hold 4 * wordCount bytes.
    /// </summary>
    internal static void StoreBigEndianWords(byte[] output, uint[] words, int wordCount)
    {
        int wordIndex = 0;
        int byteIndex = 0;

        while (wordIndex < wordCount)
        {
            output[byteIndex] = (byte)((words[wordIndex] >> 24) & 0xff);
            output[byteIndex + 1] = (byte)((words[wordIndex] >> 16) & 0xff);
            output[byteIndex + 2] = (byte)((words[wordIndex] >> 8) & 0xff);
            output[byteIndex + 3] = (byte)(words[wordIndex] & 0xff);

            wordIndex++;
            byteIndex += 4;
        }
    }
}
