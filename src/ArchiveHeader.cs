/*
 * Serializes the header of one archive frame into a fixed-size byte block and parses it back.
 * ToReusableBytes writes the fields in a fixed order: primary position, reference index, secondary
 * position, frame id, content guid, timestamp, frame type, encoding format and flags. ReadFrom
 * reads them in that same order, so a layout change in one method must be mirrored in the other. A
 * null position is written as ArchivePos.Empty, and ReadFrom turns a position whose FileId is
 * Guid.Empty back into null.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;

public class ArchiveHeader
{
	/// <summary>
	/// Size of the buffer that ToReusableBytes allocates; the written fields must fit in it, or
	/// BlockCopy throws and null is returned.
	/// </summary>
	public static int HeaderSize = 112;
	public FrameId frameId;
	public Guid ContentGuid;
	public DateTime Timestamp;
	public FrameTypes FrameType;
	public FrameEncodingFormats EncodingFormat;
	public int ReferenceIndex;
	public int Flags;
	public ArchivePos SecondaryPos;
	public ArchivePos PrimaryPos;

	public ReusableArray<byte> ToReusableBytes()
	{
		try
		{
			ReusableArray<byte> buf = new ReusableArray<byte>(new byte[HeaderSize]);
			int offset = buf.Offset;


			if (PrimaryPos == null)
				Buffer.BlockCopy(ArchivePos.Empty.ToByteArray(), 0, buf.Data, offset, ArchivePos.Len);
			else
				Buffer.BlockCopy(PrimaryPos.ToByteArray(), 0, buf.Data, offset, ArchivePos.Len);

			offset += ArchivePos.Len;

			// BitConverter uses the machine's byte order, so a block reads back correctly only on
			// a machine with the same endianness.
			Buffer.BlockCopy(BitConverter.GetBytes(ReferenceIndex), 0, buf.Data, offset, sizeof(int));
			offset += sizeof(int);

			if (SecondaryPos == null)
				Buffer.BlockCopy(ArchivePos.Empty.ToByteArray(), 0, buf.Data, offset, ArchivePos.Len);
			else
				Buffer.BlockCopy(SecondaryPos.ToByteArray(), 0, buf.Data, offset, ArchivePos.Len);

			offset += ArchivePos.Len;

			Buffer.BlockCopy(frameId.ToByteArray(), 0, buf.Data, offset, FrameId.Length);
			offset += FrameId.Length;
			Buffer.BlockCopy(ContentGuid.ToByteArray(), 0, buf.Data, offset, 16);
			offset += 16;
			// ToBinary keeps the DateTime Kind, so FromBinary in ReadFrom restores the Kind
			// together with the ticks.
			Buffer.BlockCopy(BitConverter.GetBytes(Timestamp.ToBinary()), 0, buf.Data, offset, sizeof(long));
			offset += sizeof(long);
			Buffer.BlockCopy(BitConverter.GetBytes((int)FrameType), 0, buf.Data, offset, sizeof(int));
			offset += sizeof(int);
			Buffer.BlockCopy(BitConverter.GetBytes((int)EncodingFormat), 0, buf.Data, offset, sizeof(int));
			offset += sizeof(int);
			Buffer.BlockCopy(BitConverter.GetBytes(Flags), 0, buf.Data, offset, sizeof(int));
			return buf;
		}
		catch (ThreadAbortException e)
		{
			LogHost.LogDebugMessage("fdfgsdffdkgf,dl" + e.Message);
			return null;
		}
		catch (Exception ex)
		{
			LogHost.LogException(ex, "Error converting an archive header into an array byte.");
			return null;
		}
	}

	public bool ReadFrom(byte[] buf, int offset)
	{
		try
		{
			int pos = offset;
			PrimaryPos = new ArchivePos(buf, pos);

			// Checks if it is empty or not.
			if (PrimaryPos.FileId == Guid.Empty)
				PrimaryPos = null;

			pos += ArchivePos.Len;
			ReferenceIndex = BitConverter.ToInt32(buf, pos);
			pos += sizeof(int);
			SecondaryPos = new ArchivePos(buf, pos);

			// Checks if it is empty or not.
			if (SecondaryPos.FileId == Guid.Empty)
				SecondaryPos = null;

			pos += ArchivePos.Len;
			// Fills the existing frameId in place rather than assigning a new one.
			frameId.FromByteArray(buf, pos);
			pos += FrameId.Length;
			byte[] guidBytes = new byte[16];
			Buffer.BlockCopy(buf, pos, guidBytes, 0, 16);
			ContentGuid = new Guid(guidBytes);
			pos += 16;
			Timestamp = DateTime.FromBinary(BitConverter.ToInt64(buf, pos));
			pos += sizeof(long);
			FrameType = (FrameTypes)BitConverter.ToInt32(buf, pos);
			pos += sizeof(int);
			EncodingFormat = (FrameEncodingFormats)BitConverter.ToInt32(buf, pos);
			pos += sizeof(int);
			Flags = BitConverter.ToInt32(buf, pos);
			return true;
		}
		catch (ThreadAbortException ex)
		{
			LogHost.LogDebugMessage("fdfgsdffdkgf,dl" + ex.Message);
			return false;
		}
		catch (Exception ex)
		{
			LogHost.LogException(ex, "Error when creating an archive header from the byte stream.");
			return false;
		}
	}
}
