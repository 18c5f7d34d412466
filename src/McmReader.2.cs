/*
 * Opens an MCM archive file for reading and answers frame lookups over the open stream. The
 * constructor reads the header into entryStore, then the per-channel seek links and recording
 * fragments, and finally moves the stream to the data start. A time search narrows its scan with
 * the seek links: FindClosestLinkPos picks a starting offset, and
 * ArchiveFrameReader.FindNearestFrame scans from there. Video frames returned by TryReadFrame are
 * cached and handed back on the next sequential read. Random reads and time searches drop that
 * cache. Lookup errors are logged and turned into null, while open errors are rethrown as
 * McmOpenFileException.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;

public class McmReader : ArchiveReaderBase, IDisposable, IArchiveReader, ISeekableSource {
  /// <summary>
  /// Frames and links from the last video read. TryReadFrame passes them back as a cache when
  /// randomRead is false.
  /// </summary>
  private RawFrameWrapper[] _videoFrames;
  private FrameLink[] _videoFrameLinks;

  /// <summary>
  /// Stays null when the file does not exist. Close sets it back to null.
  /// </summary>
  FileStream _fileStream;
  /// <summary>
  /// Builds a new dictionary each call, wrapping each channel's fragment list read-only rather than
  /// copying it.
  /// </summary>
  public Dictionary<Guid, ReadOnlyCollection<FragmentRange>> FragmentsByChannel() {
    return recordsByChannel.
        ToDictionary(fragment => fragment.Key,
                     fragment => new ReadOnlyCollection<FragmentRange>(fragment.Value));
  }

  public McmReader(string fileName, bool enableLogging = true) {
    loggingEnabled = enableLogging;

    try {
      // A missing file is not an error: the reader is left without a stream and no exception is
      // thrown.
      if (!File.Exists(fileName)) {
        return;
      }

      _fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
      // For example, a length of 5,242,880 bytes logs 5 MB.
      double sizeMb = _fileStream.Length / 1024.0 / 1024.0;
      LogIfEnabled(String.Format("Начинаем читать MCM файл: {0}, Размер: {1} Мбайт", fileName, sizeMb));

      int headerSize = HeaderReader.GetHeaderSize(_fileStream);

      // The header size must be positive and fit inside the file; otherwise the reader returns
      // with the stream left open and nothing loaded.
      if (headerSize <= 0 || _fileStream.Length < headerSize) {
        return;
      }

      byte[] headerBytes = new byte[headerSize];
      _fileStream.Position = 0;

      // A short read or a header that fails to deserialize also ends construction quietly.
      if (_fileStream.Read(headerBytes, 0, headerBytes.Length) != headerBytes.Length || !entryStore.DeserializeHeader(headerBytes, 0)) {
        return;
      }

      LogIfEnabled(String.Format("Прочитали заголовок МСМ файла: {0}", fileName));
      // ReadLinks and ReadFragments each seek to their own table and log their own failures, so a
      // damaged table does not stop the file from opening.
      ReadLinks();
      ReadFragments();
      // Both table readers move the stream position, so it is reset to the data start afterwards.
      _fileStream.Position = entryStore.DataStartPosition;
      _videoFrames = null;
      _videoFrameLinks = null;
    } catch (Exception e) {
      string message = String.Format("Ошибка при попытке открыть MCM файл: {0}", fileName);
      LogHost.LogException(e, message);

      // Errors while disposing are only logged, so they do not hide the original exception.
      try {
        if (_fileStream != null) {
          _fileStream.Dispose();
        }
      } catch (Exception ex) {
        LogHost.LogException
            (ex, String.Format("Ошибка при попытке закрыть недооткрытый MCM файл: {0}", fileName));
      }

      throw new McmOpenFileException(message, e);
    }
  }

  /// <summary>
  /// Закрывает файл.
  /// </summary>
  public override void Close() {
    // Clearing the field makes repeated Close or Dispose calls do nothing.
    try {
      if (_fileStream != null) {
        _fileStream.Dispose();
        _fileStream = null;
      }
    } catch (Exception e) {
      LogHost.LogException(e, "MCMRead->Close");
    }
  }

  /// <summary>
  /// Вызывает метод <see cref="Close"/>.
  /// </summary>
  public override void Dispose() {
    Close();
  }

  /// <summary>
  /// Находит ближайший к дате фрейм.
  /// </summary>
  /// <param name="channelId">ID канала.</param>
  /// <param name="isVideo">Является фреймом - видео.</param>
  /// <param name="date">За какое время искать фрейм.</param>
  /// <param name="searchLess">Фрейм, удовлетворяющий условию меньше даты или больше.</param>
  /// <returns>Позиция в архиве, если он был найден.</returns>
  public ArchivePos GetArchivePosByTime(Guid channelId, bool isVideo, DateTime date, bool searchLess) {
    try {
      if (isVideo) {
        // A time search is a random jump, so the sequential video cache is no longer valid.
        _videoFrames = null;
        _videoFrameLinks = null;
      }

      ArchiveStreamInfo streamInfo = null;

      // There is no break, so if several streams share the channel id, the last one wins.
      foreach (ArchiveStreamInfo info in entryStore.Streams) {
        if (info.ChannelId == channelId) {
          streamInfo = info;
        }
      }

      if (streamInfo != null) {
        FrameLink frameLink = null;

        // A null or Empty first position means the stream has no frames of that kind; frameLink
        // stays null and the method returns null.
        if (isVideo && streamInfo.FirstVideoPos != null && !streamInfo.FirstVideoPos.Equals(ArchivePos.Empty)) {
          // The indexer throws for an unknown channel; the catch below logs that and returns null.
          ArchivePos startPos = FindClosestLinkPos(indexByChannel[channelId], date, streamInfo.FirstVideoPos);
          frameLink = ArchiveFrameReader.FindNearestFrame(_fileStream, startPos, streamInfo.LastVideoPos, date, searchLess,
                        2000000, 120000);
        } else if (!isVideo && streamInfo.FirstAudioPos != null && !streamInfo.FirstAudioPos.Equals(ArchivePos.Empty)) {
          ArchivePos startPos = FindClosestLinkPos(cacheByChannel[channelId], date, streamInfo.FirstAudioPos);
          frameLink = ArchiveFrameReader.FindNearestFrame(_fileStream, startPos, streamInfo.LastAudioPos, date, searchLess,
                        2000000, 120000);
        }

        if (frameLink != null) {
          return new ArchivePos(frameLink.physicLink);
        }
      }

      return null;
    } catch (Exception ex) {
      LogHost.LogException(ex, "MCM->TryFindNearestFramePos");
    }

    return null;
  }

  /// <summary>
  /// Находит позицию соседнего фрейма.
  /// </summary>
  /// <param name="channelId">ID канала.</param>
  /// <param name="isVideo">Является фреймом - видео.</param>
  /// <param name="framePos">текущая позиция видео/аудио</param>
  /// <param name="searchLess">Фрейм, удовлетворяющий условию меньше даты или больше.</param>
  /// <param name="searchPreviousKeyFrame">искать позицию с учетом ключевых фреймов</param>
  /// <returns>Позиция в архиве, если он был найден.</returns>

  public ArchivePos FindArchivePos(Guid channelId, bool isVideo, ArchivePos framePos, bool searchLess, bool searchPreviousKeyFrame) {
    try {
      if (framePos == null) {
        return null;
      }

      ArchiveFrameHeader header = ArchiveFrameReader.ReadFrameHeader(_fileStream, framePos);

      if (header == null) {
        return null;
      }

      ArchivePos pos = searchLess ? header.RefArchivePos : header.ArchivePos;

      // не нужно искать нужную позицию с учетом ключевых фреймов
      if (!searchPreviousKeyFrame) {
        return pos;
      }

      // пытаемся найти позицию c учетом ключевых фреймов
      ArchiveFrameHeader nextHeader = ArchiveFrameReader.ReadFrameHeader(_fileStream, pos);

      if (nextHeader == null) {
        return null;
      }

      // While the frame at the new position matches IdentityMatcher, the method recurses from it
      // and steps again in the same direction. The recursion depth equals the length of that run
      // of matching frames.
      if (IdentityMatcher.IsMatch(nextHeader.encodingFormat)) {
        return FindArchivePos(channelId, isVideo, pos, searchLess, true);
      }

      return pos;
    } catch (Exception ex) {
      LogHost.LogException(ex, "MCM->TryFindNextFramePos");
    }

    return null;
  }

  /// <summary>
  /// Получает фрейм по заданной позиции.
  /// </summary>
  /// <param name="channelId">ID канала.</param>
  /// <param name="isVideo">Является фреймом - видео.</param>
  /// <param name="framePos">Позиция фрейма в архиве.</param>
  /// <param name="randomRead">Если позиционирование выполняется случайно, в этом случае мы не должны использовать сохранённую позицию для видео</param>
  /// <returns>Считанный фрейм, или <see langword="null"/>, если необходимый фрейм не найден.</returns>
  public FrameRef TryReadFrame(Guid channelId, bool isVideo, ArchivePos framePos, bool randomRead = true) {
    try {
      // The non-short-circuit & gives the same result as && here, because both operands are plain
      // bools.
      if (randomRead & isVideo) {
        _videoFrames = null;
        _videoFrameLinks = null;
      }

      int frameIndex;
      RawFrameWrapper[] cachedFrames = null;
      FrameLink[] cachedLinks = null;

      if (isVideo) {
        cachedFrames = _videoFrames;
        cachedLinks = _videoFrameLinks;
      }

      RawFrameWrapper[] frames;
      FrameLink[] links;
      // Reads the frame at framePos together with the frames it depends on, reusing the cached
      // arrays when they are not null.
      int readCount = ArchiveFrameReader.TryReadFramesWithDepends(_fileStream, framePos, 0, 1, true, cachedFrames, cachedLinks, false, out frameIndex, out frames, out links);

      // The cache is replaced by whatever the read produced, even when nothing was read.
      if (isVideo) {
        _videoFrames = frames;
        _videoFrameLinks = links;
      }

      if (readCount > 0) {
        return new FrameRef(frames, channelId);
      }
    } catch (Exception ex) {
      LogHost.LogException(ex, "MCM->TryReadFrame");
    }

    return null;
  }

  /// <summary>
  /// Assumes the links are sorted by ascending Time, because the loop stops at the first link later
  /// than date. For links at 10:00, 10:05 and 10:10 and a date of 10:07, the result is the 10:05
  /// offset. For a date before 10:00, defaultPos is returned unchanged. The FileId always comes
  /// from defaultPos.
  /// </summary>
  private ArchivePos FindClosestLinkPos(List<SeekLink> links, DateTime date, ArchivePos defaultPos) {
    if (!links.Any()) {
      return defaultPos;
    }

    SeekLink closest = null;

    foreach (SeekLink link in links) {
      if (link.Time > date) {
        break;
      } else {
        closest = link;
      }
    }

    if (closest != null) {
      defaultPos = new ArchivePos(defaultPos.FileId, closest.Offset);
    }

    return defaultPos;
  }

  /// <summary>
  /// For each stream in streamInfos order, the table holds an Int32 count followed by that many
  /// pairs of Int64 values from DateTime.ToBinary. A count of 2 consumes 4 + 32 = 36 bytes.
  /// </summary>
  private void ReadFragments() {
    try {
      recordsByChannel.Clear();

      // A non-positive position leaves recordsByChannel empty, so FragmentsByChannel returns an
      // empty dictionary.
      if (entryStore.FragmentsPosition <= 0) {
        LogIfEnabled("Ошибка: не могу прочитать фрагменты записи, т.к. позиция фрагментов неизвестна. Скорее всего, при создании МСМ файла произошла ошибка. Фрагменты будет отсутствовать.");
        return;
      }

      _fileStream.Position = entryStore.FragmentsPosition;

      foreach (ArchiveStreamInfo info in streamInfos) {
        byte[] buffer = new byte[8];

        if (_fileStream.Read(buffer, 0, 4) != 4) {
          // A short read throws to the catch below. Channels already read stay in
          // recordsByChannel; later ones are missing.
          throw new Exception();
        }

        int count = BitConverter.ToInt32(buffer, 0);
        List<FragmentRange> fragments = new List<FragmentRange>();

        for (int i = 0; i < count; i++) {
          if (_fileStream.Read(buffer, 0, 8) != 8) {
            throw new Exception();
          }

          DateTime start = DateTime.FromBinary(BitConverter.ToInt64(buffer, 0));

          if (_fileStream.Read(buffer, 0, 8) != 8) {
            throw new Exception();
          }

          DateTime end = DateTime.FromBinary(BitConverter.ToInt64(buffer, 0));
          var fragment = new FragmentRange { Start = start, End = end };
          fragments.Add(fragment);
        }

        // Add throws on a duplicate channel id. That is caught below like an I/O error.
        recordsByChannel.Add(info.ChannelId, fragments);
      }

      LogIfEnabled("Прочитали фрагменты записи.");
    } catch (Exception ex) {
      LogIfEnabled("Ошибка: не могу прочитать фрагменты записи, т.к. во время чтения произошла I/O ошибка. Скорее всего, при создании МСМ файла произошла ошибка. Фрагменты будет отсутствовать.");
      LogHost.LogException(ex, "MCM->TryReadFragments;");
    }
  }

  /// <summary>
  /// First creates an empty video list and audio list for every stream, so the lookups in
  /// GetArchivePosByTime find an entry even when the table is absent. Then it reads all video
  /// lists, followed by all audio lists, both in streamInfos order.
  /// </summary>
  private void ReadLinks() {
    try {
      indexByChannel.Clear();
      cacheByChannel.Clear();

      foreach (ArchiveStreamInfo info in streamInfos) {
        List<SeekLink> videoLinks = new List<SeekLink>();
        indexByChannel.Add(info.ChannelId, videoLinks);
        List<SeekLink> audioLinks = new List<SeekLink>();
        cacheByChannel.Add(info.ChannelId, audioLinks);
      }

      if (entryStore.LinksPosition <= 0) {
        LogIfEnabled("Ошибка: не могу прочитать ссылки для быстрого позиционирования, т.к. позиция ссылок неизвестна. Скорее всего, при создании МСМ файла произошла ошибка или МСМ файл был создан до версии 1.12. Позиционирование по файлу будет медленным.");
        return;
      }

      _fileStream.Position = entryStore.LinksPosition;

      foreach (ArchiveStreamInfo info in streamInfos) {
        ReadLinkList(indexByChannel[info.ChannelId]);
      }

      foreach (ArchiveStreamInfo info in streamInfos) {
        ReadLinkList(cacheByChannel[info.ChannelId]);
      }

      LogIfEnabled("Прочитали ссылки для быстрого позиционирования");
    } catch (Exception ex) {
      LogIfEnabled("Ошибка: не могу прочитать ссылки для быстрого позиционирования, т.к. произошла ошибка I/O. Скорее всего, при создании МСМ файла произошла ошибка. Позиционирование по файлу будет медленным.");
      LogHost.LogException(ex, "MCM->TryReadLinks");
    }
  }

  /// <summary>
  /// Reads an Int32 count into the first four bytes of the buffer, then that many records of
  /// SeekLink.HeaderSize bytes each, reusing the same buffer. Links are appended, and the list is
  /// not cleared first.
  /// </summary>
  private void ReadLinkList(List<SeekLink> links) {
    byte[] buffer = new byte[SeekLink.HeaderSize];

    if (_fileStream.Read(buffer, 0, 4) != 4) {
      throw new Exception();
    }

    int count = BitConverter.ToInt32(buffer, 0);

    for (int i = 0; i < count; i++) {
      if (_fileStream.Read(buffer, 0, SeekLink.HeaderSize) != SeekLink.HeaderSize) {
        throw new Exception();
      }

      SeekLink link = new SeekLink(buffer, 0);
      links.Add(link);
    }
  }
}
