/*
 * Tracks which tour from a fixed list is playing and which of its states is current.
 * CurrentTourChanged and TourStateChanged are raised only when the tour reference or the index
 * actually changes. SelectTour validates a tour and starts it at a given state, MoveToNextState
 * steps through the states cyclically, ContinueTour resumes according to the tour's continue type,
 * and StopTour clears the selection. The player has no timing of its own and moves only when
 * called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.Tour;

// this is a storage of tours for a particular ptz device
public class PtzTourPlayer
{
    private Gardalor.Tour.PtzTour _currentTour;
    private int _currentStateIndex;

    public event EventHandler<TourStateEventArgs>
        TourStateChanged;

    public event EventHandler<TourIdEventArgs>
        CurrentTourChanged;

    private const int FirstStateIndex = 0;

    private readonly
        List<
            Gardalor.Tour.PtzTour>
        _allTours;

    public PtzTourPlayer(
        List<
            Gardalor.Tour.PtzTour> allTours)
    {
        _allTours = allTours;
        // The field already starts at 0, so this assignment raises no TourStateChanged.
        CurrentStateIndex = 0;
    }

    public Guid
        CurrentTourId

        => CurrentTour?.Id
            ?? Guid.Empty;

    public Gardalor.Tour.PtzTour
         CurrentTour

    {
        get => _currentTour; private set
        {
            if (_currentTour == value)
                return;

            _currentTour = value;

            OnCurrentTourChanged();
        }
    }

    public int

        CurrentStateIndex
    {
        get => _currentStateIndex; private set
        {
            if (_currentStateIndex == value)
                return;

            _currentStateIndex = value;

            OnTourStateChanged();
        }
    }

    public void SelectTour(
        Guid tourId,
        int positionIndex)
    {
        // The lookup runs before the null check but tolerates a null list through ?., so a null
        // list still reaches the exception below.
        PtzTour tour
            = _allTours?.FirstOrDefault(
                t => t.Id == tourId);

        if (_allTours == null)
            throw new
                // ReSharper disable once LocalizableElement
                GardalorException(
                        "Empty list of tours");

        if (tour == null)
            throw new
                GardalorException(string.Format
                        // ReSharper disable once StringLiteralTypo
                        ("Unknown tour identifier {0}, Launch is impossible",
                            tourId));

        int stateCount
            = tour.States
                .Count();

        if (stateCount == 0)
            throw new
                GardalorException(string.Format
                        // ReSharper disable once StringLiteralTypo
                        ("Incorrect tour, zero number of states, identifier {0}, Launch is impossible",
                            tourId));

        if (positionIndex >= stateCount)
            throw new
                GardalorException(string.Format
                        // ReSharper disable once StringLiteralTypo
                        ("Incorrect starting position {0} "
                         + "When starting the tour {1}",
                            positionIndex,
                            tourId));

        // The tour is set before the index, so the state event built from CurrentTour reads the
        // new tour. If the new index equals the old one, no state event is raised.
        CurrentTour = tour;
        CurrentStateIndex
            = positionIndex;
    }

    public void
        StopTour()
    {
        // Clearing the tour raises CurrentTourChanged with Guid.Empty. The state handler returns
        // early because the tour is null, so resetting the index raises no state event.
        CurrentTour = null;
        CurrentStateIndex = 0;
    }

    public void ContinueTour()
    {
        if (CurrentTour == null)
            return;

        // A FromFirstPreset tour restarts from index 0, and MoveToNextState then advances it. With 3 states
        // it resumes at 1, or at 0 if the tour has one state.
        if (CurrentTour.ContinueType
            == PtzTourContinueType.FromFirstPreset)
            CurrentStateIndex = 0;

        MoveToNextState();
    }

    public void MoveToNextState()
    {
        PtzTour tour
            = CurrentTour;

        if (tour == null)
            return;

        int position
            = CurrentStateIndex + 1;

        // Wraps after the last state: with 3 states, index 2 goes to 0. With one state the index
        // stays 0 and no event is raised.
        if (position
            == tour.States
                .Count())
            position =
                0;

        CurrentStateIndex = position;
    }

    private void OnCurrentTourChanged()
    {
        TourIdEventArgs eventArgs = new TourIdEventArgs
        {
            TourId = CurrentTourId
        };

        CurrentTourChanged?.Invoke(this,
            eventArgs);
    }

    private void OnTourStateChanged()
    {
        if (
            CurrentTour == null)
            return;

        TourStateEventArgs eventData
            = new
                TourStateEventArgs
                {
                    TourState =
                        CurrentTour.States.ElementAt(
                            CurrentStateIndex),
                    PresetNum =
                        CurrentStateIndex
                };

        TourStateChanged?.Invoke(
            this, eventData);
    }
}
