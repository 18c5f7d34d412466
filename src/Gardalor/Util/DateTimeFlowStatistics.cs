using System;

namespace Gardalor.Util
{
/// <summary>
/// Статистика потока событий для временных меток DateTime.UtcNow
/// </summary>
public class DateTimeFlowStatistics : BaseFlowStatistics<DateTime>
{
    /// <summary>
    /// Окно анализа порции. На практике зачастую определяется через statisticsAnalyseWindow / analysePortions
    /// </summary>
    readonly private double _portionAnalyseWindowMs;

    public double Fps
    {
        get
        {
            // Avg is read as the mean gap in ms between events. For example, 40 ms gives 1000 / 40
            // = 25 fps. Zero or below yields 0.
            var dEltaMs = Avg;
            if ( dEltaMs > 0 )
                return 1000d / dEltaMs;
            return 0.0;
        }
    }

    /// <summary>
    /// Статистика потока событий для временных меток DateTime.UtcNow
    /// </summary>
    /// <param name="analyseWindowMs"> Разумный выбор для видеокамер около 5 секунд </param>
    /// <param name="analysePortions"> Количество порций для анализа ( сколько раз в секунду анализ, нужно подбирать, чтобы не ухудшать "картину" окна, но и ресурсы не тратить на лишний анализ </param>
    /// <param name="skipFirstMs"> В течении скольки милисекунд на старте игнорировать пришедшие события</param>
    public DateTimeFlowStatistics( double analyseWindowMs = 5000, int analysePortions = 5, int skipFirstMs = 0 )
        : base( analysePortions, skipFirstMs )
    {
        lock ( ObjLocker )
        {
            // For example, 5000 ms over 5 portions gives 1000 ms per portion. The value is clamped
            // to at least 1 ms.
            _portionAnalyseWindowMs = analyseWindowMs / analysePortions;
            if ( _portionAnalyseWindowMs < 1 )
                _portionAnalyseWindowMs = 1;
        }
    }

    private DateTime _lastValueTicks;

    protected override double? GetValue( DateTime rawValue )
    {
        double? delta = null;
        // The first timestamp has no predecessor, so it produces no delta.
        if ( _lastValueTicks != default( DateTime ) )
            delta = ( rawValue - _lastValueTicks ).TotalMilliseconds;
        // A timestamp earlier than the previous one clears the statistics. It is still kept as the
        // new reference. A null delta fails this comparison.
        if ( delta < 0 )
        {
            delta = null;
            Clear();
        }
        _lastValueTicks = rawValue;
        return delta;
    }

    protected override bool IsPortionFull( DateTime rawValue )
    {
        return ( rawValue - PortionFirstItemRawValue ).TotalMilliseconds >= _portionAnalyseWindowMs;
    }

    protected override void BaseClear()
    {
        // With the default value restored, the next timestamp is again treated as the first.
        _lastValueTicks = default( DateTime );
    }
}
}
