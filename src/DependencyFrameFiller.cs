using System;

using Gardalor.RealTimeFrameProviding;



public class DependencyFrameFiller
{
    /// <summary>
    /// Links each dependent frame to the frame before it in the same sequence. Returns how many
    /// frames can be used; a P-frame that does not directly follow its predecessor is not counted,
    /// and neither is any later frame until the next I-frame.
    /// </summary>
    public static int FillDependens(RawFrameWrapper[] frames)
    {
        var count = 0;
        try
        {
            if (frames == null || frames.Length < 1) return count; // нет проблем, что пусто
            FrameId? prevFrameId = null;
            for (var i = 0; i < frames.Length; i++)
            {
                var frame = frames[i];
                // A null element throws; the catch logs it and returns the count reached so far.
                if (frame.IsVideoCodecWithDependencies())
                {
                    // потоковое декодирование
                    if (frame.IsIFrame())
                    {
                        // I-кадр - интересуем зависимости
                        // запоминаем потенциальный "одинокий" I-кадр
                        prevFrameId = frame.Id;
                        // An I-frame is counted even if no frame depends on it.
                        count++;
                    }
                    else if (prevFrameId.HasValue && prevFrameId.Value.SeqId == frame.Id.SeqId && prevFrameId.Value.NumInSeq == frame.Id.NumInSeq - 1)
                    {
                        // текущее = предыдущее + 1
                        // одинокий I-кадра точно нет, пары установлены, можно идти дальше и прокидывать, что мы не обращаем внимание на одинокий I-кадр

                        frame.PrevFrameId = prevFrameId;

                        // Chaining continues, so each P-frame points to the frame just before it,
                        // not to the I-frame.
                        prevFrameId = frame.Id;
                        count++;
                    }
                    else
                        // сбрасываем признак возможного одинокого I-кадра
                        // раз нет зависимости, неизвестно от какого I-кадра следует этот P-кадр - выбрасываем его из обработки
                        prevFrameId = null;
                }
                else
                {
                    // для остальных типов - зависимости от порядка и одиночные кадры значения не имеют
                    prevFrameId = null;
                    // Frames of codecs without dependencies always count and break any chain.
                    count++;
                }
            }
            return count;
        }
        catch (Exception e)
        {
            LogHost.GetLogger2("ErrorDecoder").LogInfoException(e, "");
            return count;
        }
    }
}
