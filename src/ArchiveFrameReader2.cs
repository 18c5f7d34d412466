using System;
using System.Linq;
using Gardalor.RealTimeFrameProviding;

    /// <summary>
    /// Reads frames of the first channel in file order, interleaving additional-stream frames with
    /// main-stream frames when an additional position exists.
    /// </summary>
    public class ArchiveFrameReader2
    {
        #region Поля

        protected readonly IArchiveReader readFile;
        protected readonly ArchivedChannel channel;

        /// <summary>
        /// Признак чтения основного видеопотока.
        /// </summary>
        private bool _readMainStream = true;

        #endregion
        #region Служебные поля

        /// <summary>
        /// Текущее местоположение основного видеопотока.
        /// </summary>
        protected Gardalor.Archiving.ArchivePos CurrentPos;

        /// <summary>
        /// Текущее местоположение для чтения.
        /// Будет установлено в null, когда доступных кадров больше не осталось. 
        /// </summary>
        protected Gardalor.Archiving.ArchivePos NextPos;

        /// <summary>
        /// Местоположение дополнительного видеопотока.
        /// </summary>
        protected Gardalor.Archiving.ArchivePos AdditionalPos;

        #endregion

        public ArchiveFrameReader2(IArchiveReader mcmReadFile, bool useAdditionalStreams = false, DateTime? startTime = null)
        {
            if (mcmReadFile == null) throw new ArgumentNullException("mcmReadFile");

            readFile = mcmReadFile;
            // Only the first channel of the reader is ever read.
            channel = readFile.Channels[0];
            
            InitializePositions(mcmReadFile, useAdditionalStreams, startTime);
        }

        public void InitializePositions(IArchiveReader mcmReadFile, bool useAdditionalStreams = false, DateTime? startTime = null)
        {
            // Without a start time, reading begins at the channel's first archive time.
            var goodStartTime = startTime ?? channel.FirstArchiveTime;
            CurrentPos = mcmReadFile.
                FindPosition(
                channel.ChannelId, true, goodStartTime);
            
            NextPos = CurrentPos;
            // A null additional position turns off interleaving for the whole read.
            AdditionalPos = useAdditionalStreams
                ? mcmReadFile.FindPosition(channel.ChannelId, false, goodStartTime)
                : null;
        }

        /// <summary>
        /// Gets next frame from archive.
        /// If end of archive has been reached, returns null.
        /// </summary>
        public FrameRef GetNextFrame()
        {
            // NextPos becomes null when the main stream has no further position, and every later
            // call then returns null.
            if (NextPos == null)
            {
                return null;
            }

            using (var frame = readFile.TryReadFrame(channel.ChannelId,
                _readMainStream, NextPos))
            {
                // Positions stay unchanged here, so the next call tries the same position again.
                if (frame == null)
                {
                    return null;
                }
                // This is reset before the next position is chosen; only the additional-stream
                // branch below sets it to false.
                _readMainStream = true;

                
                
                // Если дополнительного потока нет или его позиция дальше позиции основного потока, берём следующие кадры основного потока отсюда
                if (AdditionalPos == null
                    || AdditionalPos.FilePos > CurrentPos.FilePos)
                {
                    CurrentPos = readFile.FindPositionRelative(channel.ChannelId,
                        true, CurrentPos, true);

                    NextPos = CurrentPos;
                }
                // Иначе, если у дополнительного потока есть следующая позиция, берём следующие кадры дополнительного потока отсюда
                else if ((AdditionalPos =
                    readFile.FindPositionRelative(channel.ChannelId,
                    false, AdditionalPos, true)) != null)
                {
                    _readMainStream = false;
                    NextPos = AdditionalPos;
                }
                else
                {
                    // AdditionalPos is now null, so later calls follow only the main stream.
                    CurrentPos = readFile.FindPositionRelative(channel.ChannelId,
                        true, CurrentPos, true);

                    NextPos = CurrentPos;
                }

                // The frame is disposed when the using block ends, so a copy is returned.
                return frame.GetCopy();
            }
        }
    }
