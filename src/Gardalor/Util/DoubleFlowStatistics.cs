using System;

namespace Gardalor.Util
{
/// <summary>
/// Статистика потока событий для достаточно точных значений, которые охватывают один порядок типа 2.3, 3.7, 2.9
/// </summary>
public class DoubleFlowStatistics : BaseFlowStatistics<Double>
{
    /// <summary>
    /// Максимальное количество элементов в статистике
    /// </summary>
    private Int32 _maxElementsCount;

    /// <summary>
    /// Максимальное количество элементов в статистике
    /// </summary>
    public Int32 MaxElementsCount
    {
        get
        {
            lock ( ObjLocker )
                return _maxElementsCount;
        }
        set
        {
            lock ( ObjLocker )
            {
                _maxElementsCount = value;
                // Integer division splits the limit across portions. For example, 100 over 5 gives
                // 20, and 7 over 5 gives 1. Anything below 1 is clamped to 1.
                _portionMaxElementsCount = _maxElementsCount / AnalysePortions;
                if ( _portionMaxElementsCount < 1 )
                    _portionMaxElementsCount = 1;
            }
        }
    }

    private Int32 _portionMaxElementsCount;

    /// <summary>
    /// Статистика потока событий для достаточно точных значений, которые охватывают один порядок типа 2.3, 3.7, 2.9
    /// </summary>
    /// <param name="analysePortions"> Количество порций для анализа( окно состоит из N порций, когда первая порция заполнена, можно считать статистику ), увеличение позволяет улучшить актуальность статистики, но увеличивает нагрузку на расчет статистики из за обратной связи </param>
    /// <param name="skipFirstMs"> В течении скольки милисекунд на старте игнорировать пришедшие события</param>
    public DoubleFlowStatistics( int maxElementsCount, int analysePortions = 5, int skipFirstMs = 0 )
        : base( analysePortions, skipFirstMs )
    {
        // The value goes through the property so the per-portion limit is computed too. Monitor
        // locks are re-entrant, so the nested lock in the setter does not block.
        lock ( ObjLocker )
            MaxElementsCount = maxElementsCount;
    }

    protected override double? GetValue( double rawValue )
    {
        // Values are used as they come, not as deltas like the timestamp variants.
        return rawValue;
    }

    protected override bool IsPortionFull( double rawValue )
    {
        // A portion closes by item count, not by time. rawValue is ignored.
        return PortionIndexOfItems >= _portionMaxElementsCount;
    }

    protected override void BaseClear()
    {
    }
}
}
