using System;
using System.Collections.Generic;
using System.Windows;

/// <summary>
/// Маска видеокамеры
/// </summary>
public class Track
{
    // Идентификатор маски
    private readonly Guid _id;
    // Идентификатор плана
    private readonly Guid _planId;
    
    // Список точек маски
    private readonly List<Point> _points = new List<Point>();
    // Словарь, где ключ - пара точек (линия), значение - количество проходов по ней (для разметки по многократным проходам)
    private Dictionary<Tuple<Point, Point>, int> _segmentCounts;
    /// <summary>
    /// Время начала маски (UTC)
    /// </summary>
    private readonly DateTime _startTime;
    
    /// <summary>
    /// Время завершения маски (UTC)
    /// </summary>
    private readonly DateTime _endTime;

    /// <summary>
    /// Идентификатор маски
    /// </summary>
    public Guid Id => _id;

    /// <summary>
    /// Идентификатор плана
    /// </summary>
    public Guid PlanId => _planId;

    /// <summary>
    /// Список точек маски
    /// </summary>
    public List<Point> Points => _points;

    /// <summary>
    /// Количество проходов по линиям маски
    /// </summary>
    public Dictionary<Tuple<Point, Point>, int> SegmentCounts => _segmentCounts;

    /// <summary>
    /// Время начала маски (UTC)
    /// </summary>
    public DateTime StartTime => _startTime;

    /// <summary>
    /// Время завершения маски (UTC)
    /// </summary>
    public DateTime EndTime => _endTime;
    
    /// <summary>
    /// Конструктор
    /// </summary>
    public Track(Guid planId, DateTime startTime, DateTime endTime, List<Point> points)
    {
        // Every new track gets a fresh id, so two tracks built from the same data still differ.
        _id = Guid.NewGuid();
        _planId = planId;
        _startTime = startTime;
        _endTime = endTime;
        // The list is stored as passed, and Points returns it. Later edits to it do not update
        // SegmentCounts.
        _points = points;

        // Подсчитываем количество проходов по линиям
        // Например: для маски A: { A, B, C, B, A } значение для пары { A, B } должно быть: 2
        // Для маски А: { B, D } значение для { B, D } : 1
        // Для маски {C, B, A, E} значение для {C, B}, {B, A}, {A, E} : 1 
        _segmentCounts = new Dictionary<Tuple<Point, Point>, int>();
        // Fewer than two points leaves the dictionary empty. Each step from a point to the next
        // one is one segment.
        for (int ixP = 0; ixP < _points.Count - 1; ixP++)
        {
            Point p1 = _points[ixP];
            Point p2 = _points[ixP + 1];
            // Tuple equality compares both points, so repeated A→B steps share one key. B→A is a
            // separate key, so A,B,C,B,A gives 1 each for (A,B), (B,C), (C,B) and (B,A).
            Tuple<Point, Point> pair = new Tuple<Point, Point>(p1, p2);
            if (_segmentCounts.ContainsKey(pair))
                _segmentCounts[pair]++;
            else _segmentCounts.Add(pair, 1);
        } 
    }
}
