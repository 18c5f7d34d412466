/*
 * Tracks which PTZ tour is running and the index of its current state. Changing the tour raises
 * TourChanged, and changing the index raises TourStateChanged for the tour then current. Both
 * setters ignore assignments of the same value, so no event fires for them. StartTour validates
 * the request and then sets the tour before the index. The state event looks up the index in
 * CurrentTour, so this order matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.Tour;

namespace ActiveDirectoryAuthentication
{
  public class TourController
  {
    private readonly List<PtzTour> _tours;

    public event EventHandler<TourStateChangedEventArgs> TourStateChanged;

    public event EventHandler<TourChangedEventArgs> TourChanged;

    public Guid CurrentTourId => CurrentTour?.Id ?? Guid.Empty;

    public PtzTour CurrentTour
    {
      get
      {
        return _currentTour;
      }
      private set
      {
        if (_currentTour == value)
        {
          return;
        }

        _currentTour = value;
        OnTourChanged();
      }
    }

    public int CurrentIndex
    {
      get
      {
        return _currentIndex;
      }
      private set
      {
        if (_currentIndex == value)
        {
          return;
        }

        _currentIndex = value;
        OnTourStateChanged();
      }
    }

    public TourController(List<PtzTour> tours)
    {
      _tours = tours;
      // The field already defaults to 0, so this assignment raises no event.
      CurrentIndex = 0;
    }

    public void StartTour(Guid tourId, int startIndex)
    {
      if (_tours == null)
      {
        throw new GardalorException("Empty list of tours");
      }

      var tour = _tours.FirstOrDefault(t => t.Id == tourId);
      if (tour == null)
      {
        throw new GardalorException($"Unknown tour identifier {tourId}, Launch is impossible");
      }

      var stateCount = tour.States.Count();
      if (stateCount == 0)
      {
        throw new GardalorException($"Incorrect tour, zero number of states, identifier {tourId}, Launch is impossible");
      }

      if (startIndex >= stateCount)
      {
        throw new GardalorException($"Incorrect starting position {startIndex} When starting the tour {tourId}");
      }

      // If the new tour starts at the same index as before, only TourChanged fires, because the
      // index setter ignores the unchanged value.
      CurrentTour = tour;
      CurrentIndex = startIndex;
    }

    public void StopTour()
    {
      // The tour is cleared first, so resetting the index raises no state event because
      // OnTourStateChanged returns when there is no tour.
      CurrentTour = null;
      CurrentIndex = 0;
    }

    public void CompleteCurrentState()
    {
      if (CurrentTour == null)
      {
        return;
      }

      // With FromFirstPreset the index is reset to 0 and then advanced, so the tour resumes at
      // state 1. From index 3 it goes 3 to 0 to 1, and each change raises its own state event.
      if (CurrentTour.ContinueType == PtzTourContinueType.FromFirstPreset)
      {
        CurrentIndex = 0;
      }

      MoveToNextState();
    }

    public void MoveToNextState()
    {
      var tour = CurrentTour;
      if (tour == null)
      {
        return;
      }

      var nextIndex = CurrentIndex + 1;
      // The index wraps by equality with the count: with 4 states, index 3 becomes 4, which equals
      // the count, so it goes back to 0.
      if (nextIndex == tour.States.Count())
      {
        nextIndex = 0;
      }

      CurrentIndex = nextIndex;
    }

    private void OnTourChanged()
    {
      var args = new TourChangedEventArgs();
      args.TourId = CurrentTourId;
      TourChanged?.Invoke(this, args);
    }

    private void OnTourStateChanged()
    {
      if (CurrentTour == null)
      {
        return;
      }

      var args = new TourStateChangedEventArgs();
      // ElementAt walks States up to the index on every change.
      args.State = CurrentTour.States.ElementAt(CurrentIndex);
      args.Index = CurrentIndex;
      TourStateChanged?.Invoke(this, args);
    }

    private PtzTour _currentTour;

    private int _currentIndex;
  }
}
