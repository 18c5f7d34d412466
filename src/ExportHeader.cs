/*
 * Serializes an export header (a marker, version, buffer size, export id, time zone offset,
 * reserved and encryption fields, a 56-byte opaque block and a counted list of channel records) to
 * a byte array, and parses it back into the same object. ToBytes and TryParseBytes must walk the
 * same field order and widths, or headers stop round-tripping. Both methods log any exception and
 * report failure as null or false instead of throwing. Each channel takes exactly its DataLength
 * bytes, and that is how the parser steps from one channel to the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Gardalor.Cryptography;

public class ExportHeader
{
	/// <summary>
	/// Stamped into every header built by the constructor; TryParseBytes stores whatever version
	/// byte it reads without comparing it to this value.
	/// </summary>
	protected static byte CurrentVersion = 1;
	/// <summary>
	/// 1024 * 100 = 102400, the BufferSize given to new headers.
	/// </summary>
	protected static int DefaultBufferSize = 1024 * 100;
	internal static byte[] ExportTag = System.Text.Encoding.ASCII.GetBytes("export");
	// Маркер начала заголовка
	internal static byte[] FileSignature = System.Text.Encoding.ASCII.GetBytes("brirarelexport");
	//-----------------------------------------------------
	public byte Version;
	public int BufferSize;
	public Guid ExportId;
	public TimeSpan TimeZoneOffset;                  // Таймзона, на которой создавался данный заголовок
	public long ReservedValueOne;
	public long ReservedValueTwo;
	public long ReservedValueThree;
	public EncryptionMode Encryption;
	public long ReservedValueFour;
	public long lastChangeTime;
	public long ReservedValueSix;
	/// <summary>
	/// Opaque block copied verbatim in both directions, between the last reserved long and the
	/// channel count; nothing here interprets its contents.
	/// </summary>
	protected byte[] _realSizeHeader = new byte[56];
	//-----------------------------------------------------
	public readonly List<ArchivedChannel> Channels = new List<ArchivedChannel>();
	//--------------------------------------------------
	public ExportHeader()
	{
		Version = CurrentVersion;
		BufferSize = DefaultBufferSize;
		ExportId = Guid.NewGuid();
		// Offset of local time from UTC at the moment of construction, later written as a tick
		// count.
		TimeZoneOffset = System.TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
	}
	//--------------------------------------------------
	public byte[] ToBytes()
	{
		try
		{
			using (MemoryStream buffer = new MemoryStream())
			{
				// записываем признак начала заголовка
				buffer.Write(FileSignature, 0, FileSignature.Length);
				// признак версии заголовка (protocol version)
				buffer.WriteByte(Version);
				// From here on, numbers are encoded by BitConverter in the platform's byte order,
				// so the reader must run with the same order.
				buffer.Write(BitConverter.GetBytes(BufferSize), 0, 4);
				// записываем уникальный ID экспорта
				buffer.Write(ExportId.ToByteArray(), 0, 16);
				// пишем смещение UTC
				buffer.Write(BitConverter.GetBytes(TimeZoneOffset.Ticks), 0, 8);
				buffer.Write(BitConverter.GetBytes(ReservedValueOne), 0, 8);
				buffer.Write(BitConverter.GetBytes(ReservedValueTwo), 0, 8);
				buffer.Write(BitConverter.GetBytes(ReservedValueThree), 0, 8);
				// encryptionMode
				buffer.Write(BitConverter.GetBytes((int)Encryption), 0, 4);
				buffer.Write(BitConverter.GetBytes(ReservedValueFour), 0, 8);
				buffer.Write(BitConverter.GetBytes(lastChangeTime), 0, 8);
				buffer.Write(BitConverter.GetBytes(ReservedValueSix), 0, 8);
				// The fixed part ends with the channel count: 14 + 1 + 4 + 16 + 8 + 24 + 4 + 24 +
				// 56 + 4 = 155 bytes before the first channel.
				buffer.Write(_realSizeHeader, 0, _realSizeHeader.Length);
				// записываем количество каналов
				buffer.Write(BitConverter.GetBytes(Channels.Count), 0, 4);
				// перебираем все экспортируемые каналы
				foreach (ArchivedChannel channel in Channels)
				{
					// Each channel is copied into a zeroed array of exactly DataLength bytes so
					// the parser can advance by DataLength; a null array yields all zeros, and an
					// array longer than DataLength makes BlockCopy throw, which the catch turns
					// into a null result.
					int sizeChannelHeader = channel.DataLength;
					byte[] channelForSendHeaderArray = channel.ToByteArray();
					byte[] tmpArray = new byte[sizeChannelHeader];
					if (channelForSendHeaderArray != null)
						Buffer.BlockCopy(channelForSendHeaderArray, 0, tmpArray, 0, channelForSendHeaderArray.Length);
					buffer.Write(tmpArray, 0, tmpArray.Length);	// записываем в поток
				}
				return buffer.ToArray();
			}
		}
		catch (Exception ex)
		{
			LogHost.LogException(ex, "MCM Header->ToByteArray");
			return null;
		}
	}
	//-------------------------------------
	public bool TryParseBytes(byte[] buffer, int startPos)
	{
		try
		{
			//------------- ОСНОВНОЙ ХЭДЕР ---------------
			int curPos = startPos;
			SignatureScanner idError = new SignatureScanner();
			// curPos - смещаем на длину заголовка
			int len;
			// len is taken as the number of bytes the marker occupies from curPos, and the fields
			// are read right after it.
			if (!idError.FindMarker(buffer, curPos, out len))
			{
				throw new Exception("Invalid heading ExportChannel");
			}
			curPos += len;
			//----
			// разбор версии заголовка
			Version = buffer[curPos];
			curPos++;
			BufferSize = BitConverter.ToInt32(buffer, curPos);
			curPos += 4;
			// отдельно читаем ID экспорта
			byte[] stationHandlerIDBuffer = new byte[16];
			Buffer.BlockCopy(buffer, curPos, stationHandlerIDBuffer, 0, 16);
			ExportId = new Guid(stationHandlerIDBuffer);
			curPos += 16;
			// разбор смещения UTC
			TimeZoneOffset = new TimeSpan(BitConverter.ToInt64(buffer, curPos));
			curPos += 8;
			ReservedValueOne = BitConverter.ToInt64(buffer, curPos);
			curPos += 8;
			ReservedValueTwo = BitConverter.ToInt64(buffer, curPos);
			curPos += 8;
			ReservedValueThree = BitConverter.ToInt64(buffer, curPos);
			curPos += 8;
			// encryptionMode
			Encryption = (EncryptionMode)BitConverter.ToInt32(buffer, curPos);
			curPos += 4;
			ReservedValueFour = BitConverter.ToInt64(buffer, curPos);
			curPos += 8;
			lastChangeTime = BitConverter.ToInt64(buffer, curPos);
			curPos += 8;
			ReservedValueSix = BitConverter.ToInt64(buffer, curPos);
			curPos += 8;
			Buffer.BlockCopy(buffer, curPos, _realSizeHeader, 0, _realSizeHeader.Length);
			curPos += _realSizeHeader.Length;
			//-------------------------------
			int exportChannelCount = BitConverter.ToInt32(buffer, curPos);
			curPos += 4;
			// A negative count is treated as no channels rather than as a failure.
			if (exportChannelCount < 0)
			{
				exportChannelCount = 0;
			}
			for (int i = 0; i < exportChannelCount; i++)
			{
				ArchivedChannel exportChannelHeader = new ArchivedChannel();
				// Parsed channels are appended to the existing list, which is not cleared first;
				// on a failed channel the method returns false with earlier channels and every
				// header field already overwritten.
				if (exportChannelHeader.FromByteArray(buffer, curPos))
				{
					Channels.Add(exportChannelHeader);
				}
				else
					return false;
				// Advancing by DataLength mirrors the fixed-size slots that ToBytes writes.
				curPos += exportChannelHeader.DataLength;	// сдвигаем пройденную позицию
			}
			return true;
		}
		catch (Exception ex)
		{
			// A buffer too short for the fields ends up here as an exception from BitConverter or
			// BlockCopy.
			LogHost.LogException(ex, "MCM Header->FromByteArray");
			return false;
		}
	}
}
