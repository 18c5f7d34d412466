/*
 * Reads an archive file: the constructor opens it once, parses the header, builds the cipher from
 * the header's encryption mode, archive id and password, then loads the per-channel seek links and
 * recording fragments. Each later query (nearest position, next position, frame read, watermark,
 * password check) opens its own short-lived stream, so no file handle is held between calls.
 * Seeking first narrows the start offset through the link tables and then hands the scan to the
 * frame reader. For video, the last read frames and their links are cached across sequential reads
 * and dropped on any random seek or read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;

public class McmReader : McmReaderBase, IDisposable, IArchiveReader, IConnectionHandle
{
	private readonly string _fileName;
	/// <summary>
	/// Assigned only after the header parses successfully, and again by UnlockWithPassword; used to
	/// decrypt frames and the watermark.
	/// </summary>
	private ArchiveCipher _cipher;
	//Кэш последних читанных кадров
	private RawFrameWrapper[] _videoFrames;
	/// <summary>
	/// Pairs with the frame cache above; both are set or cleared together, and null means nothing
	/// is cached.
	/// </summary>
	private FrameLink[] _videoFrameLinks;
	//Считывание кадров из mcm
	private readonly FrameReader2 _frameReader;

	public Dictionary<Guid, ReadOnlyCollection<FragmentInfo>> GetFragmentsByChannel()
		=> Fragments.ToDictionary(fragment => fragment.Key, fragment => new ReadOnlyCollection<FragmentInfo>(fragment.Value));

	private FileStream OpenFile()
	{
		// FileShare.ReadWrite lets the file be opened while another process still has it open for
		// writing.
		return new FileStream(_fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
	}

	/// <summary>
	/// A missing file, or a header that cannot be read or parsed, leaves the reader with no links
	/// or fragments and no error; only exceptions are rethrown, wrapped in McmOpenFileException.
	/// </summary>
	public McmReader(IFrameFactory frameDecodingService, string fileName, bool isActive = true, string password = "")
	{
		if (frameDecodingService == null)
			throw new ArgumentNullException("frameDecodingService");

		_frameReader = new FrameReader2(frameDecodingService);

		_fileName = fileName;
		IsActive = isActive;
		try
		{
			if (File.Exists(fileName))
				using (var stream = OpenFile())
				{
					// Used only for the log message.
					var fileSizeMegabytes = (double) (stream.Length/1024.0/1024.0);
					Log(String.Format("Начинаем читать MCM файл: {0}, Размер: {1} Мбайт", fileName,
						fileSizeMegabytes));
					var headerLength = McmLengthReader.ReadHeaderLength(stream);
					// Requires a positive header length that fits inside the file before
					// allocating the buffer.
					if (headerLength > 0 && stream.Length >= headerLength)
					{
						var header = new byte[headerLength];

						// The header is read from offset 0, so the position is reset regardless of
						// what ReadHeaderLength consumed.
						stream.Position = 0;

						if (stream.Read(header, 0, header.Length) == header.Length)
						{
							if (Header.TryRead(header, 0))
							{
								Log(
									String.Format("Прочитали заголовок МСМ файла: {0}", fileName));

								var encryptionService = new EncryptorFactory();
								_cipher
									= encryptionService.CreateEncryptor(Header.EncryptionMode,
										Header.ArchiveId, password);
								// Both reads rely on positions taken from the parsed header, so
								// they must come after Header.TryRead.
								ReadLinks(stream);
								ReadFragments();
								stream.Position = Header.DataPosition;
								//Очищаем кэш последних считанных фреймов
								_videoFrames = null;
								_videoFrameLinks = null;
							}
						}
					}
				}
		}
		catch (Exception exception)
		{
			ErrorLogger.LogError(exception,
				String.Format("Ошибка при попытке открыть MCM файл: {0}", fileName));
			throw new McmOpenFileException("message", exception);
		}
	}

	public bool HasEncryption => EncryptionMode.None != Header.EncryptionMode;

	public override void Close()
	{
	}

	public override void Dispose()
	{
		Close();
	}

	/// <summary>
	/// Returns null if the channel id is unknown, the channel has no first position for the
	/// requested kind, or the frame reader finds no frame; exceptions are logged and also give
	/// null.
	/// </summary>
	public ArchivePos FindNearestPosition(Guid channelId, bool isVideo, DateTime atTime, bool isForward)
	{
		try
		{
			if (isVideo)
			{
				//Очищаем кэш последних считанных фреймов
				_videoFrames = null;
				_videoFrameLinks = null;
			}

			ChannelInfo channel = null;
			// No break, so if several channels share the id, the last one wins.
			foreach (var ch in Header.Channels)
				if (ch.Id == channelId)
					channel = ch;

			if (channel != null)
			{
				using (var stream = OpenFile())
				{
					FrameLink fl = null;
					if (isVideo && channel.FirstVideoPos != null &&
					    !channel.FirstVideoPos.Equals(ArchivePos.Empty))
					{
						// The link table moves the scan start from the channel's first frame to
						// the closest indexed offset at or before atTime.
						var pos = FindLinkedPosition(VideoLinks[channelId], atTime, channel.FirstVideoPos);
						fl = _frameReader.FindNearestFrame(stream, pos, channel.LastVideoPos,
							atTime,
							isForward, 2000000, 120000);
					}
					else if (!isVideo && channel.FirstAudioPos != null &&
					         !channel.FirstAudioPos.Equals(ArchivePos.Empty))
					{
						var pos = FindLinkedPosition(AudioLinks[channelId], atTime, channel.FirstAudioPos);
						fl = _frameReader.FindNearestFrame(stream, pos, channel.LastAudioPos,
							atTime,
							isForward, 2000000, 120000);
					}

					if (fl != null)
					{
						return new ArchivePos(fl.physicLink);
					}
				}
			}

			return null;
		}
		catch (Exception exception)
		{
			ErrorLogger.LogError(exception, "MCM->TryFindNearestFramePos");
		}

		return null;
	}

	/// <summary>
	/// Walks the frame chain through NextPos or PrevPos; with isKeyFrame it skips delta frames by
	/// recursing once per delta frame, each level opening its own stream. Example: K D D K read
	/// forward from the first K reads D, recurses, reads D, recurses, then returns the second K.
	/// </summary>
	public ArchivePos GetNextPosition(Guid channelId, bool isVideo, ArchivePos framePos, bool isForward,
		bool isKeyFrame)
	{
		try
		{
			if (framePos == null)
				return null;

			using (var stream = OpenFile())
			{
				var frame = _frameReader.ReadFrameInfo(stream, framePos);
				if (frame == null)
					return null;

				var nextPos = isForward ? frame.NextPos : frame.PrevPos;
				if (!isKeyFrame)
					return nextPos;
				
				var nextFrame = _frameReader.ReadFrameInfo(stream, nextPos);
				if (nextFrame == null)
					return null;
				if (FrameFlags.IsDeltaFrame(nextFrame.Flags))
					return GetNextPosition(channelId, isVideo, nextPos, isForward, true);
				return nextPos;
			}
		}
		catch (Exception exception)
		{
			ErrorLogger.LogError(exception, "MCM->TryFindNextFramePos");
		}

		return null;
	}

	public FrameRef TryReadFrame(Guid channelId, bool isVideo, ArchivePos framePos, bool randomRead = true)
	{
		try
		{
			// A random read invalidates the cache because cached frames only help when reading
			// continues from the previous position.
			if (randomRead && isVideo)
			{
				//Очищаем кэш последних считанных фреймов
				_videoFrames = null;
				_videoFrameLinks = null;
			}

			int count;
			RawFrameWrapper[] lastFrames = null;
			FrameLink[] lastLinks = null;
			if (isVideo)
			{
				lastFrames = _videoFrames;
				lastLinks = _videoFrameLinks;
			}

			RawFrameWrapper[] frames;
			FrameLink[] links;
			using (var stream = OpenFile())
			{
				// The previous frames and links are passed in so the reader can reuse already-read
				// dependencies instead of reading them again.
				var countResult =
					_frameReader.TryReadFramesWithDepends(stream, framePos, 0, 1, true, lastFrames,
						lastLinks, false, out count, out frames, out links,
						_cipher);
				// The cache is replaced with whatever the reader returned, even when no frame was
				// read.
				if (isVideo)
				{
					_videoFrames = frames;
					_videoFrameLinks = links;
				}
				if (countResult > 0)
				{
					return new FrameRef(frames, channelId);
				}
			}
		}
		catch (Exception exception)
		{
			ErrorLogger.LogError(exception, "MCM->TryReadFrame");
		}
		return null;
	}

	/// <summary>
	/// The watermark is stored as a 4-byte length in machine byte order followed by that many
	/// encrypted bytes. Any failure returns false with an empty stream, which the caller still
	/// receives.
	/// </summary>
	public bool ReadWatermark(out Stream watermark)
	{
		watermark = new MemoryStream();
		if (Header.WatermarkPosition == 0)
			return false;
		try
		{
			using (var stream = OpenFile())
			{
				stream.Position = Header.WatermarkPosition;
				var lengthBytes = new byte[4];
				if (stream.Read(lengthBytes, 0, 4) != 4)
					return false;

				var length = BitConverter.ToInt32(lengthBytes, 0);
				// Rejects a length that is negative or runs past the end of the file; for example,
				// 100 with 60 bytes remaining gives false.
				if (length < 0 || length > stream.Length - stream.Position)
					return false;
				var watermarkBytes = new byte[length];

				if (stream.Read(watermarkBytes, 0, length) != length)
					return false;

				var watermarkData = _cipher.Decrypt(watermarkBytes);
				watermark.Write(watermarkData, 0, watermarkData.Length);
				// The stream is rewound so the caller reads from the start.
				watermark.Position = 0;
			}
		}
		catch (Exception exception)
		{
			ErrorLogger.LogError(exception,
				"Couldn't read watermark. {BAF0166C-6795-41BA-872E-F3C10FD931C9}");
			return false;
		}

		return true;
	}

	/// <summary>
	/// The new cipher replaces the old one whatever the check returns; the result only reports
	/// whether it matches.
	/// </summary>
	public bool UnlockWithPassword(string password)
	{
		if (EncryptionMode.None == Header.EncryptionMode)
			return true;

		var encryptionService = new EncryptorFactory();

		_cipher
			= encryptionService.CreateEncryptor(Header.EncryptionMode,
				Header.ArchiveId, password);

		return CheckDecryption();
	}

	/// <summary>
	/// Expects links in ascending time order and takes the last entry whose time is not after the
	/// requested time. Example: links at 10:00, 10:05 and 10:10 with a requested time of 10:07 give
	/// the 10:05 offset. A time before every link keeps defaultPos, and the result keeps
	/// defaultPos.FileId.
	/// </summary>
	private ArchivePos FindLinkedPosition(List<FrameLinkEntry> links, DateTime time, ArchivePos defaultPos)
	{
		if (!links.Any())
			return defaultPos;

		FrameLinkEntry last = null;
		foreach (var link in links)
		{
			if (link.Time > time)
				break;
			last = link;
		}

		if (last != null)
		{
			defaultPos = new ArchivePos(defaultPos.FileId, last.Offset);
		}

		return defaultPos;
	}

	//Чтение фрагментов записи
	private void ReadFragments()
	{
		try
		{
			// Layout per channel, in Channels order: an Int32 count, then count pairs of Int64
			// values in DateTime.ToBinary form for start and end.
			Fragments.Clear();
			if (Header.FragmentsPosition <= 0)
			{
				Log(
					"Ошибка: не могу прочитать фрагменты записи, т.к. позиция фрагментов неизвестна. Скорее всего, при создании МСМ файла произошла ошибка. Фрагменты будет отсутствовать.");
				return;
			}

			using (var stream = OpenFile())
			{
				stream.Position = Header.FragmentsPosition;
				foreach (var channel in Channels)
				{

					var buffer = new byte[8];
					// The 8-byte buffer is reused; only its first 4 bytes hold the count.
					if (stream.Read(buffer, 0, 4) != 4)
						throw new Exception();
					var count = BitConverter.ToInt32(buffer, 0);
					var fragmentsList = new List<FragmentInfo>();
					for (var pos = 0; pos < count; pos++)
					{
						if (stream.Read(buffer, 0, 8) != 8)
							throw new Exception();
						var startTime = DateTime.FromBinary(BitConverter.ToInt64(buffer, 0));
						if (stream.Read(buffer, 0, 8) != 8)
							throw new Exception();
						var endTime = DateTime.FromBinary(BitConverter.ToInt64(buffer, 0));

						var fragment = new FragmentInfo
						{
							StartTime = startTime,
							EndTime = endTime
						};
						fragmentsList.Add(fragment);
					}

					// On a read failure or a duplicate channel id, the catch keeps the channels
					// already added, so fragments can be partly filled.
					Fragments.Add(channel.Id, fragmentsList);
				}
			}
			Log("Прочитали фрагменты записи.");
		}
		catch (Exception exception)
		{
			Log(
				"Ошибка: не могу прочитать фрагменты записи, т.к. во время чтения произошла I/O ошибка. Скорее всего, при создании МСМ файла произошла ошибка. Фрагменты будет отсутствовать.");
			ErrorLogger.LogError(exception, "MCM->TryReadFragments;");
		}
	}

	//Чтение ссылок в файле для быстрого позиционирования
	private void ReadLinks(FileStream stream)
	{
		try
		{
			// Every channel gets empty lists first, so lookups in FindNearestPosition find a key
			// even when no links are stored, and the channel's first position is used instead.
			VideoLinks.Clear();
			AudioLinks.Clear();
			foreach (var ch in Channels)
			{
				var videoLinks = new List<FrameLinkEntry>();
				VideoLinks.Add(ch.Id, videoLinks);

				var audioLinks = new List<FrameLinkEntry>();
				AudioLinks.Add(ch.Id, audioLinks);
			}

			if (Header.LinksPosition <= 0)
			{
				Log(
					"Ошибка: не могу прочитать ссылки для быстрого позиционирования, т.к. позиция ссылок неизвестна. Скорее всего, при создании МСМ файла произошла ошибка или МСМ файл был создан до версии 1.12. Позиционирование по файлу будет медленным.");
				return;
			}

			// All video lists come before all audio lists, each group in Channels order; this must
			// match the order the file stores them in.
			stream.Position = Header.LinksPosition;
			foreach (var ch in Channels)
				ReadLinkList(stream, VideoLinks[ch.Id]);
			foreach (var ch in Channels)
				ReadLinkList(stream, AudioLinks[ch.Id]);

			Log("Прочитали ссылки для быстрого позиционирования");
		}
		catch (Exception exception)
		{
			Log(
				"Ошибка: не могу прочитать ссылки для быстрого позиционирования, т.к. произошла ошибка I/O. Скорее всего, при создании МСМ файла произошла ошибка. Позиционирование по файлу будет медленным.");
			ErrorLogger.LogError(exception, "MCM->TryReadLinks");
		}
	}

	//Чтение ссылок в файле для быстрого позиционирования
	private void ReadLinkList(FileStream stream, List<FrameLinkEntry> links)
	{
		// One buffer serves both the 4-byte count and each fixed-size entry.
		var buffer = new byte[FrameLinkEntry.Size];

		if (stream.Read(buffer, 0, 4) != 4)
			throw new Exception();

		var count = BitConverter.ToInt32(buffer, 0);
		for (var pos = 0; pos < count; pos++)
		{
			if (stream.Read(buffer, 0, FrameLinkEntry.Size) !=
			    FrameLinkEntry.Size)
				throw new Exception();
			var link = new FrameLinkEntry(buffer, 0);
			links.Add(link);
		}
	}

	/// <summary>
	/// Проверка расшифрования
	/// </summary>
	private bool CheckDecryption()
	{
		// The stored check value must decrypt to the archive id; a Guid that fails to build from
		// the decrypted bytes, or any read error, gives false.
		if (EncryptionMode.None == Header.EncryptionMode)
			return true;

		try
		{
			using (var stream = OpenFile())
			{
				stream.Position = Header.CheckValuePosition;
				var lengthBytes = new byte[4];
				if (stream.Read(lengthBytes, 0, 4) != 4)
					return false;

				var length = BitConverter.ToInt32(lengthBytes, 0);
				if (length < 0 || length > stream.Length - stream.Position)
					return false;
				var checkValueBytes = new byte[length];

				if (stream.Read(checkValueBytes, 0, length) != length)
					return false;

				var checkValueData = _cipher.Decrypt(checkValueBytes);

				// Throws unless the decrypted data is exactly 16 bytes; the catch below turns that
				// into false.
				var decryptedCheckValue = new Guid(checkValueData);

				if (decryptedCheckValue.Equals(Header.ArchiveId))
					return true;
				return false;
			}
		}
		catch (Exception)
		{
			return false;
		}
	}
}
