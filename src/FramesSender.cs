/*
 * Holds three separate helpers. The first pairs a frame source with its decoding-subscription
 * settings. The second links frames of dependency-based video codecs to the frame just before them
 * in the same sequence. The third throttles log output per message key: LogThrottler keeps a
 * timestamp and a suppressed-message count for each key, under one lock. A message is written only
 * when that key's interval has passed or the caller forces it, and the written line reports how
 * many messages were dropped since the last one.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public class DecodingSubscriptionInfo : IFrameSubscriber
{
    public Guid SourceId;

    public readonly Gardalor.DecodingSubscriberParams DecodingParams = new Gardalor.DecodingSubscriberParams();

    /// <summary>
    /// A negative limit is rejected before any field is set. Zero is accepted, and the default is
    /// 1.
    /// </summary>
    public DecodingSubscriptionInfo(Guid sourceId, Gardalor.VideoRequiredTypes videoRequiredType, int maxConcurrentUsedDecodedFrame = 1)
    {
        if (maxConcurrentUsedDecodedFrame < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(maxConcurrentUsedDecodedFrame));
        }

        SourceId = sourceId;
        DecodingParams.VideoRequiredType = videoRequiredType;
        DecodingParams.MaxConcurrentUsedDecodedFrame = maxConcurrentUsedDecodedFrame;
    }
}

/// <summary>
/// FillDependens walks the frames in order. An I-frame starts a chain. A dependent frame is linked
/// and counted only when its NumInSeq is exactly one more than the previous chain frame in the same
/// SeqId. An unlinked dependent frame is neither counted nor allowed to reset the chain. A frame
/// from a codec without dependencies clears the chain and is counted. For example, in sequence 5
/// the frames I0, P1, P3, P4 give a count of 2: P3 needs 2 after P1, and P4 still compares against
/// P1.
/// </summary>
public class DependencyFrameHelper
{
    /// <summary>Проставляет кадрам ссылки на предыдущий кадр в цепочке зависимостей</summary>
    /// <returns>Количество обработанных кадров</returns>
    public static int FillDependens(RawFrameWrapper[] frames)
    {
        int processedCount = 0;
        try
        {
            // Null or empty input returns 0 without touching anything.
            if (frames == null || frames.Length < 1)
            {
                return processedCount;
            }

            FrameId? previousFrameId = null;
            foreach (RawFrameWrapper frame in frames)
            {
                if (RawFramesExtensions.IsVideoCodecWithDependencies(frame))
                {
                    if (RawFramesExtensions.IsIFrame(frame))
                    {
                        previousFrameId = frame.Id;
                        processedCount++;
                    }
                    else if (previousFrameId.HasValue
                             && previousFrameId.Value.SeqId == frame.Id.SeqId
                             && previousFrameId.Value.NumInSeq == frame.Id.NumInSeq - 1L)
                    {
                        frame.PrevFrameId = previousFrameId.Value;
                        previousFrameId = frame.Id;
                        processedCount++;
                    }
                }
                else
                {
                    previousFrameId = null;
                    processedCount++;
                }
            }

            return processedCount;
        }
        catch (Exception exception)
        {
            // Any exception is logged at info level and the count reached so far is returned.
            // Frames already linked keep their PrevFrameId.
            LogHost.GetLogger2("ErrorDecoder").LogInfoException(exception, string.Empty);
            return processedCount;
        }
    }
}

public class LogThrottler
{
    /// <summary>
    /// The starting first-occurrence flag for each new key. When true, a key's first call stamps
    /// the current tick, so that message is held back until the interval passes unless the call
    /// itself forces output.
    /// </summary>
    private readonly bool m_withoutLimitTimeOut;
    private volatile int m_timeOut;

    /// <summary>
    /// Setting this property stores the value exactly as given, with none of the jitter the
    /// constructor adds.
    /// </summary>
    public int ThrottleInterval { get { lock (m_locker) { return m_timeOut; } } set { lock (m_locker) { m_timeOut = value; } } }
    private readonly Dictionary<string, LogRestrictions> m_dict = new Dictionary<string, LogRestrictions>();
    private readonly object m_locker = new object();
    private readonly IMcLogger m_logger;
    /// <summary>
    /// A fixed seed makes the jitter sequence repeat in the same order every run.
    /// </summary>
    private static readonly Random m_rnd = new Random(187);

    /// <param name="loggerName">Какая-то общая строка, по которой можно понять, что лог относится к одной данной подсистеме программы</param>
    /// <param name="timeOut">Таймаут, позволяющий контролировать частоту вывода логов в единицу времени. Таким образом при интенсивном вызове логи не будут спамить, а останутся только примеры сообщений</param>
    /// <param name="withoutLimitTimeOut">При значении <see langword="true" /> первое сообщение для каждой строки откладывается до истечения таймаута.</param>
    public LogThrottler(string loggerName, int timeOut, bool withoutLimitTimeOut = false)
    {
        lock (m_locker)
        {
            m_logger = LogHost.GetLogger2(loggerName);
            // Adds jitter from 0 up to, but not including, timeOut/10. For example, 1000 becomes
            // 1000 to 1099. A timeOut below 10 gets no jitter.
            m_timeOut = timeOut + m_rnd.Next(0, timeOut / 10);
            m_withoutLimitTimeOut = withoutLimitTimeOut;
        }
    }

    /// <param name="uniqueString">Ключ сообщения. Сообщения с одинаковым ключом выводятся не чаще одного раза за таймаут, вместе с количеством пропущенных</param>
    public void LogInfo(string uniqueString, string logMessage, bool withoutLimitTimeOut = false)
    {
        // Every exception is swallowed, so a throttled log call never throws to its caller. The
        // message is simply lost.
        try
        {
            lock (m_locker)
            {
                int suppressedCount;
                if (TryCheckInterval(uniqueString, withoutLimitTimeOut, out suppressedCount))
                {
                    // For example, key "Disk" with 3 messages dropped since the last one writes
                    // "Disk\tfull (3)".
                    string strMsg = $"{uniqueString}\t{logMessage} ({suppressedCount})";
                    m_logger.LogInfo(strMsg);
                }
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Shared body of the two exception variants. The logger method passed in decides the level.
    /// </summary>
    private void ConvertTimeIntoNumberAndLogThem(string uniqueString, Exception exception, string moreText,
        bool withoutLimitTimeOut, Action<Exception, string> logAction)
    {
        try
        {
            lock (m_locker)
            {
                int suppressedCount;
                if (TryCheckInterval(uniqueString, withoutLimitTimeOut, out suppressedCount))
                {
                    string strMsg = $"{uniqueString}\t{moreText} ({suppressedCount})";
                    logAction(exception, strMsg);
                }
            }
        }
        catch (Exception)
        {
        }
    }

    public void LogExceptionThrottled(string uniqueString, Exception exception, string moreText, bool withoutLimitTimeOut = false)
    {
        ConvertTimeIntoNumberAndLogThem(uniqueString, exception, moreText, withoutLimitTimeOut, m_logger.LogException);
    }

    public void LogDebugExceptionThrottled(string uniqueString, Exception exception, string moreText, bool withoutLimitTimeOut = false)
    {
        ConvertTimeIntoNumberAndLogThem(uniqueString, exception, moreText, withoutLimitTimeOut, m_logger.LogDebugException);
    }

    public void LogDebugThrottled(string uniqueString, string logMessage, bool withoutLimitTimeOut = false)
    {
        try
        {
            lock (m_locker)
            {
                int suppressedCount;
                if (TryCheckInterval(uniqueString, withoutLimitTimeOut, out suppressedCount))
                {
                    string strMsg = $"{uniqueString}\t{logMessage} ({suppressedCount})";
                    m_logger.LogDebug(strMsg);
                }
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Drops every key's timestamp and count, so each key starts fresh on its next message.
    /// </summary>
    public void ClearQueue()
    {
        lock (m_locker)
        {
            m_dict.Clear();
        }
    }

    /// <summary>
    /// Must run under m_locker, because it mutates shared per-key state. The count is read before
    /// any reset, so a written message reports the drops since the previous output. A forcing
    /// caller writes at once and resets both the tick and the count.
    /// </summary>
    private bool TryCheckInterval(string uniqueString, bool withoutLimitTimeOut, out int suppressedCount)
    {
        LogRestrictions logRestrictions = GetLogRestrictions(uniqueString);
        suppressedCount = logRestrictions.SuppressedCount;

        if (logRestrictions.IsFirstOccurrence)
        {
            logRestrictions.LastLogTicks = Environment.TickCount;
            logRestrictions.IsFirstOccurrence = false;
        }

        bool isTimeOut = AppHelpers.IsTickIntervalElapsed(logRestrictions.LastLogTicks, m_timeOut);

        if (withoutLimitTimeOut || isTimeOut)
        {
            logRestrictions.LastLogTicks = Environment.TickCount;
            logRestrictions.SuppressedCount = 0;
            return true;
        }

        logRestrictions.SuppressedCount++;
        return false;
    }

    /// <summary>
    /// Creates each key's entry on first use. Entries are removed only by ClearQueue, so the
    /// dictionary grows with the number of distinct keys.
    /// </summary>
    private LogRestrictions GetLogRestrictions(string uniqueString)
    {
        LogRestrictions logRestrictions;
        if (!m_dict.TryGetValue(uniqueString, out logRestrictions))
        {
            logRestrictions = new LogRestrictions(0, 0, m_withoutLimitTimeOut);
            m_dict.Add(uniqueString, logRestrictions);
        }

        return logRestrictions;
    }

    private class LogRestrictions
    {
        public int LastLogTicks;
        public int SuppressedCount;
        public bool IsFirstOccurrence;

        public LogRestrictions(int lastLogTicks, int suppressedCount, bool isFirstOccurrence)
        {
            LastLogTicks = lastLogTicks;
            SuppressedCount = suppressedCount;
            IsFirstOccurrence = isFirstOccurrence;
        }
    }
}
