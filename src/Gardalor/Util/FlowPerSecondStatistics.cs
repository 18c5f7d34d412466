using System;

namespace Gardalor.Util
{
/// <summary>
/// Справочник по используемым методам:
/// AddValueToFlow - добавить значение
/// FlowPerSecond - загрузка шины в секунду в среднем за 10с
/// </summary>
public class FlowPerSecondStatistics
{
    #region Поля и конструкторы

    /// <summary>
    /// Промежуток времени на который усредняются данные
    /// </summary>
    private readonly int _averageIntervalMs;

    /// <summary>
    /// Период актуальности последней посчитанной статистики
    /// </summary>
    private readonly int _actualPeriodMs;

    private readonly object _objLocker = new object();

    /// <summary>
    /// Конструктор статистики
    /// </summary>
    /// <param name="averageIntervalMs"> Итервал усреднения в милисекундах </param>
    /// <param name="actualPeriodMs"> Периуд актуальности статистики </param>
    public FlowPerSecondStatistics( int averageIntervalMs = 10000, int actualPeriodMs = 100000 )
    {
        _averageIntervalMs = averageIntervalMs;
        _actualPeriodMs = actualPeriodMs;
    }

    #endregion //Поля и конструкторы

    #region Временные поля

    /// <summary>
    /// Сумма значений в текущей выборке ( от последнего пересчета до сейчас )
    /// </summary>
    private double _tmpSum;

    /// <summary>
    /// Минимальное недоланное время между событиями
    /// </summary>
    private Int32 _tmpAddMinDelayMs;

    /// <summary>
    /// Максимальное недоланное время между событиями
    /// </summary>
    private Int32 _tmpAddMaxDelayMs;

    /// <summary>
    /// Тики от последнего перерасчета
    /// </summary>
    private Int32 _lastCalculatedTicks;

    /// <summary>
    /// Тик предыдущего значения
    /// </summary>
    private Int32 _prevTicks;

    #endregion //Временные поля

    #region Свойства

    /// <summary>
    /// Минимальный промежуток в милисекундах между добавлениями значений
    /// </summary>
    private Double _addMinDelayMs;

    /// <summary>
    /// This is never null because it is backed by a plain double. It stays 0 until the first window
    /// completes.
    /// </summary>
    public Double? AddMinDelayMs
    {
        get
        {
            lock ( _objLocker )
                return _addMinDelayMs;
        }
    }

    private Int32 _lastAddTicks;

    /// <summary>
    /// Максимальный промежуток в милисекундах между добавлениями значений
    /// </summary>
    private Double _addMaxDelayMs;

    public Double? AddMaxDelayMs
    {
        get
        {
            lock ( _objLocker )
                return _addMaxDelayMs;
        }
    }

    private Double? _flowPerSecond;

    /// <summary>
    /// Средняя производительность в секунду ( рассчитывается раз в _averageIntervalMs )
    /// </summary>
    public Double? FlowPerSecond
    {
        get
        {
            lock ( _objLocker )
            {
                // If nothing was added for _actualPeriodMs (100000 ms by default), this reports 0
                // instead of the last rate. Math.Abs treats a tick count that went backwards like
                // one that moved forward.
                if ( Math.Abs( Environment.TickCount - _lastAddTicks ) >= _actualPeriodMs )
                    return 0;
                return _flowPerSecond;
            }
        }
    }

    #endregion //Свойства

    #region Методы

    /// <summary>
    /// Внести значение в счетчик
    /// </summary>
    public void AddValueToFlow( Double value )
    {
        lock ( _objLocker )
        {
            // This timestamp feeds only the staleness check in FlowPerSecond.
            _lastAddTicks = Environment.TickCount;
            var curTicks = Environment.TickCount;
            var absoluteDeltaMs = curTicks - _lastCalculatedTicks;
            var smallDeltaMs = curTicks - _prevTicks;
            // The first call (_lastCalculatedTicks still 0), or a tick count that went backwards,
            // restarts the sample. Environment.TickCount wraps about every 24.9 days. The
            // published rate drops to null until the next full window.
            if ( _lastCalculatedTicks == 0 || absoluteDeltaMs < 0 || smallDeltaMs < 0 )
            {
                _flowPerSecond = null;
                ClearTempVariables( value, curTicks );
                absoluteDeltaMs = 0;
            }
            else
                ProcessNewValue( value, smallDeltaMs );
            _prevTicks = curTicks;
            // Once the window is reached, the rate is published and a new sample starts at this
            // call.
            if ( absoluteDeltaMs >= _averageIntervalMs )
            {
                CalculateStatistics( absoluteDeltaMs );
                ClearTempVariables( value, curTicks );
            }
        }
    }

    private void CalculateStatistics( Int32 absoluteDeltaMs )
    {
        // The sum is per elapsed ms, scaled to seconds. For example, a sum of 500 over 10000 ms
        // gives 500 / 10000 * 1000 = 50 per second.
        _flowPerSecond = _tmpSum / absoluteDeltaMs * 1000;
        _addMinDelayMs = _tmpAddMinDelayMs;
        _addMaxDelayMs = _tmpAddMaxDelayMs;
    }

    private void ProcessNewValue( Double value, Int32 smallDeltaMs )
    {
        _tmpSum += value;
        // Zero doubles as "no delta yet", so a recorded 0 ms gap is replaced by the next gap.
        if ( _tmpAddMinDelayMs == 0 )
            _tmpAddMinDelayMs = smallDeltaMs;
        else if ( _tmpAddMinDelayMs > smallDeltaMs )
            _tmpAddMinDelayMs = smallDeltaMs;
        if ( _tmpAddMaxDelayMs == 0 )
            _tmpAddMaxDelayMs = smallDeltaMs;
        else if ( _tmpAddMaxDelayMs < smallDeltaMs )
            _tmpAddMaxDelayMs = smallDeltaMs;
    }

    /// <summary>
    /// The current value becomes the first term of the new sum, and both reference ticks move to
    /// now.
    /// </summary>
    private void ClearTempVariables( Double curValue, Int32 curTicks )
    {
        _tmpSum = curValue;
        _tmpAddMinDelayMs = 0;
        _tmpAddMaxDelayMs = 0;
        _lastCalculatedTicks = curTicks;
        _prevTicks = curTicks;
    }

    #endregion //Методы
}
}
