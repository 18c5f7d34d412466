/*
 * Packs a snapshot of an archive channel into a binary record and reads it back. The record holds
 * its positions, times, frame ids, rotation mode, playback settings and an optional UTF-8 name. It
 * also writes and reads a stream of type-tagged values. ToByteArray and FromByteArray walk the
 * same fields in the same order, and the record starts with the ASCII heading "ch".
 * ArchiveDbWriter puts an Int32 type code before each value, and ArchiveDbReader must be given the
 * values back in the order they were written. Failures are logged, and the caller gets null or
 * false instead of an exception.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Gardalor.Archiving;

/// <summary>
/// The contents of the archive channel at a particular moment. Only pointers into the archive are kept.
/// </summary>
public class ArchivedChannel
{
    /// <summary>
    /// Written as one byte after the sound frame id. On reading, the stored rotation mode is used
    /// only when that byte equals this value.
    /// </summary>
    private const byte VERSION = 113;

    /// <summary>
    /// Length of the serialized data
    /// </summary>
    public int DataLength;

    /// <summary>
    /// Channel identifier
    /// </summary>
    public Guid ChannelId;

    /// <summary>
    /// Position of the first archive data
    /// </summary>
    public ArchivePos FirstArchivePos;
    /// <summary>
    /// Time of the first archive data
    /// </summary>
    public DateTime FirstArchiveTime;

    /// <summary>
    /// Position of the last archive data
    /// </summary>
    public ArchivePos LastArchivePos;
    /// <summary>
    /// Time of the last archive data
    /// </summary>
    public DateTime LastArchiveTime;

    public Gardalor.RealTimeFrameProviding.FrameId LastVideoFrameId;
    /// <summary>
    /// Video position in the archive
    /// </summary>
    public ArchivePos VideoPos;
    /// <summary>
    /// Video time
    /// </summary>
    public DateTime VideoTime;

    /// <summary>
    /// Sound position in the archive
    /// </summary>
    public ArchivePos SoundPos;
    /// <summary>
    /// Sound time
    /// </summary>
    public DateTime SoundTime;

    public Gardalor.RealTimeFrameProviding.FrameId LastSoundFrameId;

    protected byte[] _channelName;

    public Gardalor.Config.RotationModes ArchiveRotationMode;

    /// <summary>
    /// These four values are written after the rotation mode as three 4-byte floats and one byte
    /// for volume.
    /// </summary>
    private float speed;
    private float brightness;
    private float contrast;
    private byte volume;

    /// <summary>
    /// The getter decodes the stored bytes as UTF-8. It returns an empty string when there is no
    /// name or when decoding fails; a failure is logged.
    /// </summary>
    public string ChannelName
    {
        get
        {
            if (_channelName != null)
            {
                try
                {
                    return System.Text.Encoding.UTF8.GetString(_channelName);
                }
                catch (ThreadAbortException ex)
                {
                    LogHost.LogDebugMessage("sdffdkgf,dl" + ex.Message);
                }
                catch (Exception ex)
                {
                    LogHost.LogException(ex, "fdsfddf");
                }
            }

            return string.Empty;
        }
        set
        {
            // A null or empty name removes the name bytes, so the record size falls back to the
            // fixed part alone.
            if (string.IsNullOrEmpty(value))
            {
                _channelName = null;
                DataLength = _length;
                return;
            }

            try
            {
                // The limit counts UTF-16 chars, not bytes. So 64 Cyrillic letters still encode to
                // 128 UTF-8 bytes.
                if (value.Length > 64)
                    value = value.Substring(0, 64);

                _channelName = UTF8Encoding.UTF8.GetBytes(value);

                // The size grows by the encoded byte count. For example, the name "Cam1" gives
                // _length + 4.
                if (_channelName != null)
                    DataLength = _length + _channelName.Length;
                else
                    DataLength = _length;
            }
            catch (ThreadAbortException ex)
            {
                LogHost.LogDebugMessage("sdffdkgf,dl" + ex.Message);
            }
            catch (Exception ex)
            {
                LogHost.LogException(ex, "dffdsfddf");
            }
        }
    }

    /// <summary>
    /// Holds 25 reserved bytes. They are written after Volume and read back into this same array,
    /// so their content survives a round trip.
    /// </summary>
    protected byte[] buffer = new byte[25];

    /// <summary>
    /// A new instance has no name, so its declared length is only the fixed part.
    /// </summary>
    public ArchivedChannel()
    {
        DataLength = _length;
    }

    public float Speed
    {
        get
        {
            return this.speed;
        }
        set
        {
            this.speed = value;
        }
    }

    public float Brightness
    {
        get
        {
            return this.brightness;
        }
        set
        {
            this.brightness = value;
        }
    }

    public float Contrast
    {
        get
        {
            return this.contrast;
        }
        set
        {
            this.contrast = value;
        }
    }

    public byte Volume
    {
        get
        {
            return this.volume;
        }
        set
        {
            this.volume = value;
        }
    }

    /// <summary>
    /// Convert to a byte array
    /// </summary>
    /// <returns>byte array</returns>
    public byte[] ToByteArray()
    {
        // Fields go out in the exact order that FromByteArray reads them. Any change here needs
        // the same change there and in _length.
        try
        {
            using (MemoryStream st = new MemoryStream())
            {
                st.Write(heading, 0, heading.Length);

                // The stored DataLength is written as it is and is not recomputed from the name.
                st.Write(BitConverter.GetBytes(DataLength), 0, 4);
                st.Write(this.ChannelId.ToByteArray(), 0, 16);

                // A null position is written as ArchivePos.Empty. The reader turns any position
                // whose FileId is Guid.Empty back into null.
                if (FirstArchivePos == null)
                    st.Write(ArchivePos.Empty.ToByteArray(), 0, ArchivePos.Empty.ToByteArray().Length);
                else
                    st.Write(FirstArchivePos.ToByteArray(), 0, FirstArchivePos.ToByteArray().Length);

                // Times are stored as the 8-byte DateTime.ToBinary form, which keeps the Kind.
                // FromBinary reverses it.
                st.Write(BitConverter.GetBytes(this.FirstArchiveTime.ToBinary()), 0, 8);

                if (LastArchivePos == null)
                    st.Write(ArchivePos.Empty.ToByteArray(), 0, ArchivePos.Empty.ToByteArray().Length);
                else
                    st.Write(LastArchivePos.ToByteArray(), 0, LastArchivePos.ToByteArray().Length);

                st.Write(BitConverter.GetBytes(this.LastArchiveTime.ToBinary()), 0, 8);

                st.Write(this.LastVideoFrameId.ToByteArray(), 0, Gardalor.RealTimeFrameProviding.FrameId.Length);

                if (VideoPos == null)
                    st.Write(ArchivePos.Empty.ToByteArray(), 0, ArchivePos.Empty.ToByteArray().Length);
                else
                    st.Write(VideoPos.ToByteArray(), 0, VideoPos.ToByteArray().Length);

                st.Write(BitConverter.GetBytes(VideoTime.ToBinary()), 0, 8);

                if (SoundPos == null)
                    st.Write(ArchivePos.Empty.ToByteArray(), 0, ArchivePos.Empty.ToByteArray().Length);
                else
                    st.Write(SoundPos.ToByteArray(), 0, SoundPos.ToByteArray().Length);

                st.Write(BitConverter.GetBytes(SoundTime.ToBinary()), 0, 8);

                st.Write(this.LastSoundFrameId.ToByteArray(), 0, Gardalor.RealTimeFrameProviding.FrameId.Length);

                // GetBytes on an Int16 gives two bytes and only the first is written. On a
                // little-endian machine that is the low byte, so the single value byte is stored.
                st.Write(BitConverter.GetBytes((Int16)VERSION), 0, 1);
                st.Write(BitConverter.GetBytes((Int16)(byte)ArchiveRotationMode), 0, 1);

                st.Write(BitConverter.GetBytes(Speed), 0, 4);
                st.Write(BitConverter.GetBytes(Brightness), 0, 4);
                st.Write(BitConverter.GetBytes(Contrast), 0, 4);
                // Volume is widened to Int16 and then cut back to its first byte, with the same
                // single-byte rule as the version.
                st.Write(BitConverter.GetBytes((Int16)Volume), 0, 1);

                //reserved bytes
                st.Write(this.buffer, 0, this.buffer.Length);

                // The name is stored with a 4-byte length prefix. A length of zero means no name
                // bytes follow.
                int channelName_length = this._channelName == null ? 0 : _channelName.Length;
                st.Write(BitConverter.GetBytes(channelName_length), 0, 4);
                if (channelName_length > 0 && this._channelName != null)
                    st.Write(_channelName, 0, _channelName.Length);

                // ToArray returns everything written so far, taken before the using block disposes
                // the stream.
                return st.ToArray();
            }
        }
        catch (ThreadAbortException ex)
        {
            LogHost.LogDebugMessage("sdffdkgf,dl" + ex.Message);
            // Any failure, including a null frame id, yields null instead of an exception.
            return null;
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "dfigfosddssd");
            return null;
        }
    }

    /// <summary>
    /// Import from a byte array
    /// </summary>
    /// <param name="src">byte array</param>
    /// <param name="offset">index of the start portion of the array</param>
    /// <returns>true if success</returns>
    public bool FromByteArray(byte[] src, int offset)
    {
        // Every read shifts pos by the size of the field just read. A short source array throws
        // inside the try and ends as false.
        try
        {
            int pos = offset;
            // A record that does not begin with "ch" throws here, and the caller sees false.
            for (int i = 0; i < heading.Length; i++)
                if (heading[i] != src[pos + i])
                    throw new Exception("Invalid heading ExportChannel");

            pos += heading.Length;

            // DataLength is taken from the record, not recomputed from the name that is read
            // later.
            this.DataLength = BitConverter.ToInt32(src, pos);
            pos += 4;

            byte[] tmp_guid = new byte[16];
            Buffer.BlockCopy(src, pos, tmp_guid, 0, 16);
            this.ChannelId = new Guid(tmp_guid);
            pos += 16;

            FirstArchivePos = new ArchivePos(src, pos);
            // This mirrors the writer: an empty file id means no position was set.
            if (FirstArchivePos.FileId == Guid.Empty)
                FirstArchivePos = null;
            pos += ArchivePos.Len;

            this.FirstArchiveTime = DateTime.FromBinary(BitConverter.ToInt64(src, pos));
            pos += 8;

            LastArchivePos = new ArchivePos(src, pos);
            if (LastArchivePos.FileId == Guid.Empty)
                LastArchivePos = null;
            pos += ArchivePos.Len;

            this.LastArchiveTime = DateTime.FromBinary(BitConverter.ToInt64(src, pos));
            pos += 8;

            // The frame id is filled in place from the buffer, so LastVideoFrameId must already
            // refer to a usable object or value.
            this.LastVideoFrameId.FromByteArray(src, pos);
            pos += Gardalor.RealTimeFrameProviding.FrameId.Length;

            VideoPos = new ArchivePos(src, pos);
            if (VideoPos.FileId == Guid.Empty)
                VideoPos = null;
            pos += ArchivePos.Len;

            this.VideoTime = DateTime.FromBinary(BitConverter.ToInt64(src, pos));
            pos += 8;

            SoundPos = new ArchivePos(src, pos);
            if (SoundPos.FileId == Guid.Empty)
                SoundPos = null;
            pos += ArchivePos.Len;

            this.SoundTime = DateTime.FromBinary(BitConverter.ToInt64(src, pos));
            pos += 8;

            this.LastSoundFrameId.FromByteArray(src, pos);
            pos += Gardalor.RealTimeFrameProviding.FrameId.Length;

            // Both bytes are always consumed, whatever their value, so the later offsets stay
            // aligned.
            byte version = src[pos++]; //version
            byte archiveRotationMode = src[pos++]; //ArchiveRotationMode

            // A record with another version byte gets the default rotation mode, while its other
            // fields are still read.
            this.ArchiveRotationMode = version == VERSION ? (Gardalor.Config.RotationModes)archiveRotationMode : default(Gardalor.Config.RotationModes);

            this.Speed = BitConverter.ToSingle(src, pos);
            pos += 4;

            this.Brightness = BitConverter.ToSingle(src, pos);
            pos += 4;

            this.Contrast = BitConverter.ToSingle(src, pos);
            pos += 4;

            this.Volume = src[pos];
            pos++;

            //reserved bytes
            Buffer.BlockCopy(src, pos, this.buffer, 0, this.buffer.Length);
            // The offset moves past all 25 reserved bytes, whether or not they carry data.
            pos += this.buffer.Length;

            int arrayLength = BitConverter.ToInt32(src, pos);
            pos += 4;
            // When the stored length is zero or negative, _channelName keeps its earlier value. A
            // reused instance can therefore keep a previous name.
            if (arrayLength > 0)
            {
                this._channelName = new byte[arrayLength];
                Buffer.BlockCopy(src, pos, this._channelName, 0, this._channelName.Length);
            }
        }
        catch (ThreadAbortException ex)
        {
            LogHost.LogDebugMessage("sdffdkgf,dl" + ex.Message);
            return false;
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "dodfodfdfldfl");
            return false;
        }

        // Returning true means every field up to the name was read without an exception.
        return true;
    }

    /// <summary>
    /// A two-byte ASCII marker at the start of every record, checked byte by byte on import.
    /// </summary>
    protected static byte[] heading = System.Text.Encoding.ASCII.GetBytes("ch");

    /// <summary>
    /// This is the fixed part of a record without the name bytes. The 22 is heading 2 + DataLength
    /// 4 + Guid 16, and the 32 is four 8-byte times. The 38 is three floats 12 + Volume 1 +
    /// reserved 25. It comes to 146 plus four times ArchivePos.Len.
    /// </summary>
    protected static int _length =
                22 + ArchivePos.Len * 4 + 32 + 48 +    //All variable
                2 + 38 + //Version and rotation mode
                4; //bufferlength
}

/// <summary>
/// Writer of typed values for the archive database
/// </summary>
internal class ArchiveDbWriter : IDisposable
{
    /// <summary>
    /// Stream
    /// </summary>
    private readonly System.IO.MemoryStream ms;
    /// <summary>
    ///Writer
    /// </summary> 
    private readonly BinaryWriter bw;
    /// <summary>
    /// Create new writer
    /// </summary>
    public ArchiveDbWriter()
    {
        // The writer appends to this in-memory stream. ToByteArray2 reads the stream, and Dispose
        // releases both objects.
        ms = new System.IO.MemoryStream();
        bw = new System.IO.BinaryWriter(ms);
    }

    /// <summary>
    /// Writes the type followed by the value, so that it can be read back correctly
    /// </summary>
    /// <param name="type">type</param>
    /// <param name="value">type value</param>
    public void WriteValue(ArchiveDbDataType type, object value)
    {
        // The type code goes first as an Int32, because ReadValue reads that code to decide how to
        // decode the bytes that follow. A type not listed below writes only its code.
        int tmp = (int)type;
        bw.Write(tmp);
        switch (type)
        {
            case ArchiveDbDataType.Bool:
                bw.Write((bool)value);
                break;
            case ArchiveDbDataType.Int32:
                bw.Write((int)value);
                break;
            case ArchiveDbDataType.Int64:
                bw.Write((long)value);
                break;
            case ArchiveDbDataType.Double:
                bw.Write((double)value);
                break;
            case ArchiveDbDataType.DateTime:
                bw.Write(((System.DateTime)value).ToBinary());
                break;
            case ArchiveDbDataType.String:
                // A null string is written as empty, so it reads back as "" and not null.
                bw.Write((value as string) ?? string.Empty);
                break;
            case ArchiveDbDataType.Guid:
                // A Guid is written as its 16 raw bytes. The reader reads exactly 16 bytes back.
                bw.Write(((System.Guid)value).ToByteArray());
                break;
            case ArchiveDbDataType.Blob:
                byte[] blob = (byte[])value;
                // A blob gets an Int32 byte count before its bytes, so the reader knows how many
                // to take.
                bw.Write(blob.Length);
                bw.Write(blob);
                break;
            case ArchiveDbDataType.VarChar64:
                // The prefix counts chars, not encoded bytes, which matches ReadChars on the
                // reading side.
                char[] str = (char[])value ?? string.Empty.ToCharArray();
                bw.Write(str.Length);
                bw.Write(str);
                break;
        }
    }

    /// <summary>
    /// Get the contents of the stream as a byte array
    /// </summary>
    /// <returns>Contents of the stream</returns>
    public byte[] ToByteArray2()
    {
        // Returns a copy of everything written so far. It can be called repeatedly before Dispose.
        return ms.ToArray();
    }

    /// <summary>
    /// Release resources
    /// </summary>
    public void Dispose()
    {
        // The writer is disposed before the stream it wraps.
        this.bw.Dispose();
        this.ms.Dispose();
    }
}

/// <summary>
/// Reader of typed values obtained from the archive database
/// </summary>
internal class ArchiveDbReader : IDisposable
{
    private readonly System.IO.BinaryReader _reader;
    private readonly System.IO.MemoryStream _stream;
    /// <summary>
    /// Create new reader from source byte array
    /// </summary>
    /// <param name="source">source</param>
    public ArchiveDbReader(byte[] source)
    {
        // The reader wraps the whole source array from its start, so values must be read back in
        // the order they were written.
        _stream = new System.IO.MemoryStream(source);
        _reader = new System.IO.BinaryReader(_stream);
    }
    /// <summary>
    /// Reading next data
    /// </summary>
    /// <returns>Data</returns>
    public object ReadValue()
    {
        // Reads the Int32 type code that WriteValue put before each value. At the end of the data
        // this throws EndOfStreamException.
        ArchiveDbDataType type = (ArchiveDbDataType)_reader.ReadInt32();
        switch (type)
        {
            case ArchiveDbDataType.Bool:
                return _reader.ReadBoolean();
            
            case ArchiveDbDataType.Int32:
                return _reader.ReadInt32();
            
            case ArchiveDbDataType.Int64:
                return _reader.ReadInt64();
            
            case ArchiveDbDataType.Double:
                return _reader.ReadDouble();
            
            case ArchiveDbDataType.DateTime:
                return DateTime.FromBinary(_reader.ReadInt64());
            
            case ArchiveDbDataType.String:
                return _reader.ReadString();
            
            case ArchiveDbDataType.Guid:
                // Reads the 16 raw bytes written by Guid.ToByteArray.
                return new System.Guid(_reader.ReadBytes(16));
            
            case ArchiveDbDataType.Blob:
                int len = _reader.ReadInt32();
                // BinaryReader.ReadBytes returns fewer bytes than len if the stream ends first.
                return _reader.ReadBytes(len);
            
            case ArchiveDbDataType.VarChar64:
                int l = _reader.ReadInt32();
                // Returns a char array, not a string, matching the char array that was written.
                return _reader.ReadChars(l);
                
        }
        // A type code with no case here throws NotSupportedException.
        throw new System.NotSupportedException();
    }
    /// <summary>
    /// Release resources
    /// </summary>
    public void Dispose()
    {
        this._reader.Dispose();
        this._stream.Dispose();
    }
}
