using System;

using Gardalor.Tour;

/// <summary>
/// Event data carrying a new tour state and a tour position.
/// </summary>
public class TourStateEventArgs : EventArgs
{
    #region Поля

    /// <summary>
    /// Новое состояние обхода
    /// </summary>
    public PtzTourState TourState { get; set; }

    /// <summary>
    /// Позиция обхода
    /// </summary>
    private int _tourPosition;

    /// <summary>
    /// Позиция обхода
    /// </summary>
    public int TourPosition
    {
        get => _tourPosition;
        set => _tourPosition = value;
    }

    #endregion // Поля
}
