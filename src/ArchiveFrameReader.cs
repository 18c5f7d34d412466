using System;
using System.IO;
using System.Linq;
using Gardalor.RealTimeFrameProviding;

class ArchiveFrameReader
{
    private readonly IFrameFactory _frameDecodingService;

    public ArchiveFrameReader(IFrameFactory frameDecodingService)
    {
        if (frameDecodingService == null)
        {
            throw new ArgumentNullException("frameDecodingService");
        }
        _frameDecodingService = frameDecodingService;
    }

    /// <summary>
    /// Reads only the fixed-size header at link.FilePos. A short read, a header that does not
    /// parse, or any exception gives null.
    /// </summary>
    internal ArchiveHeader TryReadArchiveDataHeader(Stream readStream, Gardalor.Archiving.ArchivePos link)
    {
        if (link == null || readStream == null)
        {
            return null;
        }

        try
        {
            byte[] headerBytes = new byte[ArchiveHeader.HeaderSize];

            // Seeking only when the position differs saves a seek on sequential reads.
            if (readStream.Position != link.FilePos)
            {
                readStream.Position = link.FilePos;
            }
            if (readStream.Read(headerBytes, 0, headerBytes.Length) == headerBytes.Length)
            {
                ArchiveHeader header = new ArchiveHeader();

                if (header.ReadFrom(headerBytes, 0))
                {
                    return header;
                }
            }
            return null;
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "MCM->TryReadArchiveDataHeader");
            return null;
        }
    }

    /// <summary>
    /// Walks the header chain from link, forward, or from backlink when link is null, looking at no
    /// more than objectsCount frames. It returns the frame whose time is nearest to timestamp. Any
    /// exception is logged and gives null.
    /// </summary>
    internal Gardalor.Archiving.FrameLink TryReadFrameLinkNearest(Stream readStream, Gardalor.Archiving.ArchivePos link, Gardalor.Archiving.ArchivePos backlink, DateTime timestamp, bool searchKeyFrame, int objectsCount, int maxTicks)
    {
        try
        {
            int startTick = Environment.TickCount;

            if (link == null && backlink == null)
            {
                return null; //не могу считать ни одного фрейма
            }

            bool originalDirection;
            Gardalor.Archiving.ArchivePos nextLink;
            if (link != null)
            { //ссылка двигается вперед, считаем стартовым ее
                nextLink = link;
                originalDirection = true;
            }
            else
            { //считаем стартовой обратную
                nextLink = backlink;
                originalDirection = false;
            }
            var originalLink = nextLink;

            //запомним также предполагаемое значение поиска
            Gardalor.Archiving.ArchivePos prevPos = null;
            //запомним также время предыдущего фрейма
            DateTime prevTimeStamp = AppHelpers.MinValidDate;

            ArchiveHeader prevHeader = null;
            ArchiveHeader lastHeader = null;
            for (int i = 0; i < objectsCount; i++)
            {
                int headersBuffer = 0;
                do
                {
                    if (headersBuffer > 0)
                    { //считывали уже заголовки - значит, надо делать рабочей ссылкой переход по ссылке из предыдущего заголовка
                        nextLink = originalDirection ? lastHeader.PrimaryPos : lastHeader.SecondaryPos;
                    }
                    lastHeader = TryReadArchiveDataHeader(readStream, nextLink);
                    headersBuffer++;
                } while (searchKeyFrame && lastHeader != null && headersBuffer < 500 && FrameFormatExtensions.IsPFrame(lastHeader.EncodingFormat));



                // An unreadable header, an empty content id or a spent time budget stops the
                // search. The best frame found so far is returned, or null if there is none.
                if (lastHeader == null || lastHeader.ContentGuid == Guid.Empty
                    || DateTimeExtensions2.IsTickTimeOver(startTick, maxTicks))
                {
                    if (prevHeader == null)
                    {
                        return null; //лабуда, то есть вообще ничего не считали
                    }
                    else
                    {
                        return new Gardalor.Archiving.FrameLink(prevHeader.ContentGuid, prevHeader.Timestamp, prevPos.ToByteArray());
                    }
                }

                //нужно двигаться дальше; он определяет, куда - то есть в ту сторону, в какую изначально указывала ссылка
                nextLink = originalDirection ? lastHeader.PrimaryPos : lastHeader.SecondaryPos;

                // This is the end of the chain in the search direction, so the current frame is
                // the nearest one available.
                if (nextLink == null)
                {
                    return new Gardalor.Archiving.FrameLink(lastHeader.ContentGuid, lastHeader.Timestamp, originalLink.ToByteArray());
                }

                if (lastHeader.Timestamp == timestamp)
                { //фантастическая удача - данный заголовок точно соответствует времени
                    return new Gardalor.Archiving.FrameLink(lastHeader.ContentGuid, lastHeader.Timestamp, originalLink.ToByteArray());
                }

                // The step has gone past the target time. Whichever of the two frames either side
                // of it is closer is returned. On a tie the current frame wins.
                if ((originalDirection && lastHeader.Timestamp > timestamp) || (!originalDirection && lastHeader.Timestamp < timestamp))
                {
                    //сравним промахи этих 2х кадров - если данный значительно дальше, то возвращаем предыдущий, если меньше - данный
                    if (Math.Abs((lastHeader.Timestamp - timestamp).Ticks) > Math.Abs((prevTimeStamp - timestamp).Ticks))
                    { //предыдущий кадр наиболее близок к заданному
                        return prevHeader == null
                            ? new Gardalor.Archiving.FrameLink(lastHeader.ContentGuid, lastHeader.Timestamp, originalLink.ToByteArray())
                            : new Gardalor.Archiving.FrameLink(prevHeader.ContentGuid, prevHeader.Timestamp, prevPos.ToByteArray());
                    }
                    else
                    { //считанный кадр ближе к заданному
                        return new Gardalor.Archiving.FrameLink(lastHeader.ContentGuid, lastHeader.Timestamp, originalLink.ToByteArray());
                    }
                }
                else
                { //смотрим, не перешли ли мы уже минуты поиска
                    // The target has not been reached yet, but the distance grew instead of
                    // shrinking, so the previous frame is the closest. On the first step
                    // prevTimeStamp is the minimum valid time, which is far away, so this check
                    // does not fire.
                    if (Math.Abs((lastHeader.Timestamp - timestamp).Ticks) > Math.Abs((prevTimeStamp - timestamp).Ticks))
                    {
                        return prevHeader == null
                            ? null
                            : new Gardalor.Archiving.FrameLink(prevHeader.ContentGuid, prevHeader.Timestamp, prevPos.ToByteArray());
                    }

                    // The frame's own position is kept in originalLink, and nextLink already points
                    // to the next frame. prevPos and originalLink move one step each so each stays
                    // paired with its header.
                    prevHeader = lastHeader;
                    //предыдущая ссылка тоже дошла до дистанции, где продолжается поиск
                    prevPos = originalLink;
                    //переходим дальше
                    originalLink = nextLink;
                    //запоминаем время предыдущего кадра
                    prevTimeStamp = lastHeader.Timestamp;
                } //найдем ближайший
            } //дальше двигаться в поиске нельзя - это ближайший найденный кадр
            //мы и так знаем, что задачей было найти кадры, дальше без них

            return prevHeader == null
                ? null
                : new Gardalor.Archiving.FrameLink(prevHeader.ContentGuid, prevHeader.Timestamp, prevPos.ToByteArray());
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "MCM->TryReadFrameLinkNearest");
            return null;
        }
    }

    /// <summary>
    /// читает предыдущие <see cref="objectsNum"></see> количество объектов
    /// </summary>
    /// <param name="link"></param>
    /// <param name="objectsNum"></param>
    /// <param name="forward">прямое или обратное чтение</param>
    /// <param name="frames"></param>
    /// <param name="positions"></param>
    /// <returns>количество фактически считанных объектов</returns>
    internal int TryReadFramesWithDepends(Stream readStream, Gardalor.Archiving.ArchivePos link, int offset, int objectsNum, bool forward,
        Gardalor.RealTimeFrameProviding.RawFrameWrapper[] prevFrames, Gardalor.Archiving.FrameLink[] prevLinks,
        bool isLoadOnlyI, out int pos, out Gardalor.RealTimeFrameProviding.RawFrameWrapper[] frames, out Gardalor.Archiving.FrameLink[] positions,
        IByteBufferOps encrypter)
    {
        try
        {
            frames = null;
            positions = null;
            pos = 0;

            //сдвигаем ссылку на нужное количество позиций
            Gardalor.Archiving.ArchivePos backLink = link;
            bool realDirection = forward;
            if (offset < 0)
            {//фактически сдвигаемся в обратном направлении
                offset = -offset;
                realDirection = !realDirection;
            }

            // Skips offset frames by reading headers only. A negative offset skips against the
            // read direction.
            for (int i = 0; i < offset; i++)
            {
                if (backLink == null)
                {
                    return 0;
                }
                var header = TryReadArchiveDataHeader(readStream, backLink);
                if (header == null)
                {
                    return 0;
                }

                backLink = realDirection ? header.PrimaryPos : header.SecondaryPos;
            }//ссылка сдвинулась, считаем стартовый кадр

            if (backLink == null)
            {
                return 0;
            }

            ArchiveFrameSerializer data;
            //стартовый кадр может быть не ключевым - так как используем таблицу
            var counter = 0;
            do
            {
                if (backLink == null)
                {
                    return 0;
                }

                data = TryReadArchiveData(readStream, backLink, encrypter);

                if (data == null || data.header == null)
                {
                    return 0;
                }

                var addedFrameType = data.header.EncodingFormat;

                // When only intra frames are wanted, it moves along the chain until it meets an
                // intra or MJPEG frame. The limit of 400 steps is treated as a failure.
                if (!isLoadOnlyI || FrameFormatExtensions.IsMjpeg(addedFrameType) || FrameFormatExtensions.IsKeyFrame(addedFrameType))
                {
                    break; //стартовый кадр считан правильно, начинаем читать остальную цепочку
                }

                backLink = realDirection ? data.header.PrimaryPos : data.header.SecondaryPos;

                if (++counter > 400)
                {
                    return 0;
                }
            } while (true);

            //считываем первые кадры, чтобы не пользоваться буфером
            int dependFrames = 0;
            RawFrameWrapper[] dependFramesFrames = null;
            Gardalor.Archiving.FrameLink[] dependFramesPositions = null;

            int nextFrames = 0;
            RawFrameWrapper[] nextFramesFrames = null;
            Gardalor.Archiving.FrameLink[] nextFramesPositions = null;

            // The forward and backward branches below rely on the start frame being the one just
            // read. Its dependencies are always earlier frames, so they are read backward through
            // SecondaryPos.
            if (forward)
            {
                if (data.frame.DependenciesCount > 0)
                {
                    if (data.frame.PrevFrameId.HasValue)
                    { //кадр зависит от какого-то другого кадра, причем связь с ним надо искать в Next базового кадра
                        if (data.header.SecondaryPos == null)
                        {
                            return 0;
                        }
                        //если можно воспользоваться готовыми кадрами - сделаем это
                        if (prevFrames != null && prevLinks != null
                            && prevFrames.Length == data.frame.DependenciesCount
                            && prevFrames.Last() != null)
                        {
                            //если промежуток содержит id = PrevFrameId, то кадры годятся
                            if ((prevFrames.Last()).Id == data.frame.PrevFrameId.Value)
                            {
                                dependFramesFrames = prevFrames;
                                dependFramesPositions = prevLinks;

                                dependFrames = dependFramesFrames.Length;
                                pos = dependFrames;
                            }
                        }

                        if (dependFramesFrames == null)
                        {
                            dependFrames = TryReadFrames(readStream, data.header.SecondaryPos, 0, data.frame.DependenciesCount, false,
                                encrypter, out dependFramesFrames, out dependFramesPositions);

                            //всетаки кол-во зависимостей должно совпадать
                            if (dependFrames != data.frame.DependenciesCount)
                            {
                                return 0;
                            }
                            //позиция кадра будет по стечению обстоятельств ровна количеству его зависимостей
                            pos = dependFrames;
                        }
                    }
                }

                //читаем следующие кадры
                if (objectsNum > 1 && data.header.PrimaryPos != null)
                {
                    nextFrames = TryReadFrames(readStream, data.header.PrimaryPos, 0, objectsNum - 1, true,
                        encrypter, out nextFramesFrames, out nextFramesPositions);
                }
            }
            else
            { //прочитали кадр. Чтобы прочитать серию кадров начиная с него, нужно прочитать next, и от него уже зависимости
                if (objectsNum > 1 && data.header.SecondaryPos != null)
                {
                    //читаем кадры next, идущие против направления, заданного ссылками
                    //таким образом, мы упираемся до того, пока не упремся в кадр, который будет считан в очередном вызове
                    nextFrames = TryReadFrames(readStream, data.header.SecondaryPos,
                        0, objectsNum - 1, false,
                        encrypter, out nextFramesFrames, out nextFramesPositions);
                }

                //надо теперь считать зависимости для последнего считанного кадра, если они есть
                if (nextFrames > 0 && nextFramesFrames != null)
                {
                    if (nextFramesFrames[0].PrevFrameId.HasValue)
                    {
                        //nextFramesPositions[0].physicLink таким образом положение первого кадра, от которого и считываем зависимости
                        dependFrames = TryReadFrames(readStream, new Gardalor.Archiving.ArchivePos(nextFramesPositions[0].physicLink), 1, nextFramesFrames[0].DependenciesCount, false, encrypter,
                        out dependFramesFrames, out dependFramesPositions);

                        if (dependFrames != nextFramesFrames[0].DependenciesCount)
                        {
                            return 0;
                        }
                    }
                }
                //позиция кадра будет начало массива
                pos = nextFrames + dependFrames;
            }

            frames = new RawFrameWrapper[dependFrames + 1 + nextFrames];
            positions = new Gardalor.Archiving.FrameLink[dependFrames + 1 + nextFrames];

            if (dependFrames > 0 && dependFramesFrames != null && dependFramesPositions != null)
            {
                Array.Copy(dependFramesFrames, 0, frames, 0, dependFrames);
                Array.Copy(dependFramesPositions, 0, positions, 0, dependFrames);
            }

            frames[pos] = data.frame;
            positions[pos] = new Gardalor.Archiving.FrameLink(data.header.ContentGuid, data.frame.TimeStamp, backLink.ToByteArray());

            if (nextFrames > 0 && nextFramesFrames != null && nextFramesPositions != null)
            {
                // When reading backward, the older frames come straight after the dependencies,
                // ahead of the start frame.
                int nextFramesStart = forward ? pos + 1 : dependFrames;
                Array.Copy(nextFramesFrames, 0, frames, nextFramesStart, nextFrames);
                Array.Copy(nextFramesPositions, 0, positions, nextFramesStart, nextFrames);
            }

            return frames.Length;
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "MCM->TryReadFramesWithDepends");
            frames = null;
            positions = null;
            pos = 0;
            return 0;
        }
    }

    /// <summary>
    /// читает предыдущие <see cref="objectsNum"></see> количество кадров
    /// </summary>
    /// <param name="link"></param>
    /// <param name="objectsNum"></param>
    /// <param name="forward">прямое или обратное чтение</param>
    /// <param name="frames"></param>
    /// <param name="positions"></param>
    /// <returns>количество фактически считанных объектов</returns>
    private int TryReadFrames(Stream readStream, Gardalor.Archiving.ArchivePos link, int offset, int objectsNum, bool forward,
        IByteBufferOps encrypter,
        out RawFrameWrapper[] frames, out Gardalor.Archiving.FrameLink[] positions)
    {
        try
        {
            frames = null;
            positions = null;

            //сдвигаем ссылку на нужное количество позиций
            Gardalor.Archiving.ArchivePos backLink = link;
            bool realDirection = forward;
            if (offset < 0)
            {//фактически сдвигаемся в обратном направлении
                offset = -offset;
                realDirection = !realDirection;
            }

            for (int i = 0; i < offset; i++)
            {
                if (backLink == null)
                {
                    return 0;
                }
                var header = TryReadArchiveDataHeader(readStream, backLink);
                if (header == null)
                {
                    return 0;
                }

                backLink = realDirection ? header.PrimaryPos : header.SecondaryPos;
            }//ссылка сдвинулась, считаем стартовый кадр

            if (backLink == null)
            {
                return 0;
            }

            // Sized for the full request. It is cut down if the chain ends or a frame fails to
            // read.
            frames = new RawFrameWrapper[objectsNum];
            positions = new Gardalor.Archiving.FrameLink[objectsNum];
            //читаем первые objectsNum кадров, заданное количество их или до упора
            for (int i = 0; i < objectsNum; i++)
            {
                if (backLink == null)
                {//сокращение массива
                    RawFrameWrapper[] newFrames = new RawFrameWrapper[i];
                    Gardalor.Archiving.FrameLink[] newPositions = new Gardalor.Archiving.FrameLink[i];
                    if (forward)
                    {
                        Array.Copy(frames, 0, newFrames, 0, i);
                        Array.Copy(positions, 0, newPositions, 0, i);
                    }
                    else
                    {
                        // When reading backward, frames fill the array from the end. After a short
                        // read, the filled part is the last i slots, and it is moved down to index
                        // 0 so the time order stays ascending.
                        Array.Copy(frames, objectsNum - i, newFrames, 0, i);
                        Array.Copy(positions, objectsNum - i, newPositions, 0, i);
                    }
                    frames = newFrames;
                    positions = newPositions;

                    return i;
                }

                ArchiveFrameSerializer data = TryReadArchiveData(readStream, backLink, encrypter);
                if (data == null || data.header == null)
                {
                    RawFrameWrapper[] newFrames = new RawFrameWrapper[i];
                    Gardalor.Archiving.FrameLink[] newPositions = new Gardalor.Archiving.FrameLink[i];
                    if (forward)
                    {
                        Array.Copy(frames, 0, newFrames, 0, i);
                        Array.Copy(positions, 0, newPositions, 0, i);
                    }
                    else
                    {
                        Array.Copy(frames, objectsNum - i, newFrames, 0, i);
                        Array.Copy(positions, objectsNum - i, newPositions, 0, i);
                    }

                    frames = newFrames;
                    positions = newPositions;
                    return i;
                }

                if (forward)
                {
                    frames[i] = data.frame;
                    positions[i] = new Gardalor.Archiving.FrameLink(data.header.ContentGuid, data.frame.TimeStamp, backLink.ToByteArray());

                    backLink = data.header.PrimaryPos;
                }
                else
                {
                    // Writing from the end keeps the result in time order, even though the frames
                    // are read newest first.
                    frames[objectsNum - i - 1] = data.frame;
                    positions[objectsNum - i - 1] = new Gardalor.Archiving.FrameLink(data.header.ContentGuid, data.frame.TimeStamp, backLink.ToByteArray());

                    backLink = data.header.SecondaryPos;
                }
            }

            return objectsNum;
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "MCM->TryReadFrames");
            frames = null;
            positions = null;
            return 0;
        }
    }

    private ArchiveFrameSerializer TryReadArchiveData(Stream readStream, Gardalor.Archiving.ArchivePos link, IByteBufferOps encrypter)
    {
        if (link == null || readStream == null)
        {
            return null;
        }

        try
        {
            ArchiveFrameSerializer data = new ArchiveFrameSerializer(_frameDecodingService, encrypter);

            if (readStream.Position != link.FilePos)
            {
                readStream.Position = link.FilePos;
            }

            // A result of zero or less means nothing usable was read.
            if (data.ReadArchiveData(readStream) > 0)
            {
                return data;
            }
            return null;
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "MCM->TryReadArchiveData");
            return null;
        }
    }
}
