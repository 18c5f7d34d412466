namespace Gardalor.Util
{
/// <summary>
/// Статистика потока событий для целочисленных временных меток от Environment.TickCount
/// </summary>
public class TickCountFlowStatistics : BaseFlowStatistics<int>
{
    /// <summary>
    /// Окно анализа порции. На практике зачастую определяется через statisticsAnalyseWindow / analysePortions
    /// </summary>
    readonly private double _portionAnalyseWindowMs;

    /// <summary>
    /// Статистика потока событий для временных меток Environment.TickCount
    /// </summary>
    /// <param name="analyseWindowMs"> Разумный выбор для видеокамер около 5 секунд </param>
    /// <param name="analysePortions"> Количество порций для анализа ( сколько раз в секунду анализ, нужно подбирать, чтобы не ухудшать "картину" окна, но и ресурсы не тратить на лишний анализ </param>
    /// <param name="skipFirstMs"> В течении скольки милисекунд на старте игнорировать пришедшие события</param>
    public TickCountFlowStatistics( double analyseWindowMs = 5000, int analysePortions = 5, int skipFirstMs = 0 )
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

    private int _lastValueTicks;

    protected override double? GetValue( int rawValue )
    {
        double? delta = null;
        // Zero marks "no previous tick", so a genuine TickCount of 0 is also treated as the first
        // value.
        if ( _lastValueTicks != 0 )
            delta = rawValue - _lastValueTicks;
        // A negative delta, for example after TickCount wraps, clears the statistics. The raw
        // value still becomes the new reference.
        if ( delta < 0 )
        {
            delta = null;
            Clear();
        }
        _lastValueTicks = rawValue;
        return delta;
    }

    protected override bool IsPortionFull( int rawValue )
    {
        // A portion closes once the elapsed ticks since its first item reach the per-portion
        // window in ms.
        return rawValue - PortionFirstItemRawValue >= _portionAnalyseWindowMs;
    }

    protected override void BaseClear()
    {
        _lastValueTicks = 0;
    }
}
}
