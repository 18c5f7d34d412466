using System;
using System.Collections.Generic;
using Gardalor.Util.FlowStatistics;

namespace Gardalor.Util
{
/// <summary>
/// Статистика потока событий: среднее значение по окну из нескольких порций. Значения копятся в текущей порции,
/// пока наследник не сочтет её заполненной (по времени или по количеству); окно держит последние AnalysePortions
/// заполненных порций, и Avg считается по ним.
/// </summary>
public abstract class BaseFlowStatistics<T> : IBaseFlowStatistics<T>
{
    protected readonly object ObjLocker = new object();

    /// <summary>
    /// Количество порций в окне анализа.
    /// </summary>
    protected readonly int AnalysePortions;

    private readonly int _skipFirstMs;
    private readonly int _startTick;
    private bool _skipping;
    private readonly Queue<KeyValuePair<double, int>> _portions = new Queue<KeyValuePair<double, int>>();
    private double _windowSum;
    private int _windowCount;
    private double _portionSum;
    private int _lastAddTick;
    private bool _hasLastAdd;

    /// <summary>
    /// Вызывается перед добавлением каждого значения.
    /// </summary>
    public event Action<T> BeforeAdd;

    protected BaseFlowStatistics( int analysePortions, int skipFirstMs )
    {
        AnalysePortions = analysePortions < 1 ? 1 : analysePortions;
        _skipFirstMs = skipFirstMs;
        _skipping = skipFirstMs > 0;
        _startTick = Environment.TickCount;
    }

    /// <summary>
    /// Исходное значение первого элемента текущей порции.
    /// </summary>
    protected T PortionFirstItemRawValue { get; private set; }

    /// <summary>
    /// Количество элементов в текущей порции.
    /// </summary>
    protected int PortionIndexOfItems { get; private set; }

    /// <summary>
    /// Значение для статистики из пришедшего; null - пропустить.
    /// </summary>
    protected abstract double? GetValue( T rawValue );

    /// <summary>
    /// Заполнена ли текущая порция к приходу нового значения.
    /// </summary>
    protected abstract bool IsPortionFull( T rawValue );

    /// <summary>
    /// Сброс состояния наследника.
    /// </summary>
    protected abstract void BaseClear();

    public void Add( T rawValue )
    {
        BeforeAdd?.Invoke( rawValue );
        lock ( ObjLocker )
        {
            if ( _skipping )
            {
                if ( unchecked( Environment.TickCount - _startTick ) < _skipFirstMs )
                    return;
                _skipping = false;
            }

            double? value = GetValue( rawValue );
            if ( value == null )
                return;

            _lastAddTick = Environment.TickCount;
            _hasLastAdd = true;

            if ( PortionIndexOfItems > 0 && IsPortionFull( rawValue ) )
            {
                _portions.Enqueue( new KeyValuePair<double, int>( _portionSum, PortionIndexOfItems ) );
                _windowSum += _portionSum;
                _windowCount += PortionIndexOfItems;
                while ( _portions.Count > AnalysePortions )
                {
                    var oldest = _portions.Dequeue();
                    _windowSum -= oldest.Key;
                    _windowCount -= oldest.Value;
                }
                _portionSum = 0;
                PortionIndexOfItems = 0;
            }

            if ( PortionIndexOfItems == 0 )
                PortionFirstItemRawValue = rawValue;
            _portionSum += value.Value;
            PortionIndexOfItems++;
        }
    }

    /// <summary>
    /// Среднее по заполненным порциям окна; 0, пока ни одна порция не заполнена.
    /// </summary>
    public double Avg
    {
        get
        {
            lock ( ObjLocker )
                return _windowCount > 0 ? _windowSum / _windowCount : 0.0;
        }
    }

    /// <summary>
    /// Статистика актуальна, когда есть хотя бы одна заполненная порция и последнее значение пришло не позже
    /// actualPeriodMs назад.
    /// </summary>
    public bool IsStatisticsActual( int actualPeriodMs = 5000 )
    {
        lock ( ObjLocker )
            return _windowCount > 0 && _hasLastAdd && unchecked( Environment.TickCount - _lastAddTick ) <= actualPeriodMs;
    }

    public void Clear()
    {
        lock ( ObjLocker )
        {
            _portions.Clear();
            _windowSum = 0;
            _windowCount = 0;
            _portionSum = 0;
            PortionIndexOfItems = 0;
            PortionFirstItemRawValue = default( T );
            _hasLastAdd = false;
            BaseClear();
        }
    }
}
}
