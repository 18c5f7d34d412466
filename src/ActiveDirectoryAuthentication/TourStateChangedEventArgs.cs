/*
 * Event data for TourController.TourStateChanged, carrying the state now current and its
 * zero-based position in the tour's States sequence.
 */
using System;
using Gardalor.Tour;

namespace ActiveDirectoryAuthentication
{
  /// <summary>
  /// Смена состояния обхода.
  /// </summary>
  public class TourStateChangedEventArgs : EventArgs
  {
    public PtzTourState State
    {
      get
      {
        return _state;
      }
      set
      {
        _state = value;
      }
    }

    public int Index
    {
      get
      {
        return _index;
      }
      set
      {
        _index = value;
      }
    }

    private PtzTourState _state;

    private int _index;
  }
}
