/*
 * Drives a PtzTourPlayer with two periodic tasks that are created disabled. The state timer's
 * ticks advance the tour, and the resume timer restarts it after user PTZ control. Each state
 * change from the player sets the state timer's interval to that state's staying time in seconds.
 * StartTour either runs the tour at once or waits for a resume, and ScheduleResume either arms the
 * resume timer or stops the tour.
 */
using System;
using System.Windows.Threading;
using Gardalor;
using Gardalor.Tour;

public class PtzTourScheduler : IDisposable
{
    private readonly
        int _suspendDelay;

    private readonly
        IPeriodicTask
        _stateTimer;

    private readonly 
        IPeriodicTask
        _resumeTimer;

    private readonly 
        PtzTourPlayer
        _tourPlayer;

    public PtzTourScheduler(
        int suspendDelay,
        PtzTourPlayer
            managedTour,
        IDispatcherTimerScheduler timer
    )
    {
        _suspendDelay
            = suspendDelay;
        _tourPlayer
            = managedTour;
        // ReSharper disable once PossibleNullReferenceException
        _tourPlayer.TourStateChanged
            += OnTourStateChanged;

        TimeSpan initialInterval =
            TimeSpan.FromMilliseconds(1);

        _stateTimer =

            timer.ScheduleTimer(initialInterval,
            SDKCommon.DefaultPluginDispatcherPriority,
            OnStateTimerTick,
            ApplicationHost.Instance);

        _stateTimer.IsEnabled
            = false;

        _resumeTimer =

            timer.ScheduleTimer(initialInterval,
                SDKCommon.DefaultPluginDispatcherPriority,
                OnResumeTimerTick,
                ApplicationHost.Instance);

        _resumeTimer.IsEnabled
            = false;
    }

    public void Dispose()
    {
        _stateTimer.Stop();
        _resumeTimer.Stop();
    }

    public void StartTour(Guid tourId, int stateIndex, bool resumeLater = false)
    {
        _tourPlayer.SelectTour(
            tourId, stateIndex);

        // SelectTour throws before any timer is touched, so a bad tour id or index leaves the
        // timers as they were.
        if (resumeLater)
            ScheduleResume();
        else
            RestartStateTimer();
    }

    public
        void
        ScheduleResume()
    {
        PtzTour tour
            = _tourPlayer.CurrentTour;

        if (tour==null)
            return;

        if (tour.ContinueAfterUserPTZ)
        {
            // Converts seconds to milliseconds, with the suspend delay as a floor. For example,
            // ContinueAfterTime 10 and a suspend delay of 30000 give 30000 ms.
            int delay = Math.Max(
                tour.ContinueAfterTime*1000,
                _suspendDelay);

            StartResumeTimer(delay);
        }
        else
            StopTimers();
    }

    public void StopTimers()
    {
        if (_resumeTimer.IsEnabled)
            _resumeTimer.Stop();

        if (_stateTimer.IsEnabled)
            _stateTimer.Stop();

        _resumeTimer.IsEnabled = false;
        _stateTimer.IsEnabled = false;

        _tourPlayer.StopTour();
    }

    private void RestartStateTimer()
    {
        if (_stateTimer.IsEnabled)
            _stateTimer.Stop();

        // Overrides the interval set by the state event from SelectTour, so the first tick comes
        // after 1 ms. That tick's MoveToNextState then sets the interval to the next state's
        // staying time.
        _stateTimer.Interval
            = TimeSpan.FromMilliseconds(1);

        _stateTimer.Start();
    }

    private void StartResumeTimer(int delay)
    {
        // The state timer is only disabled here, not stopped, and OnResumeTimerTick re-enables it
        // later.
        _stateTimer.IsEnabled = false;

        if(_resumeTimer.IsEnabled)
            _resumeTimer.Stop();

        _resumeTimer.Interval
            = TimeSpan.FromMilliseconds(delay);

        _resumeTimer.Start();
    }

        private void OnTourStateChanged(object sender,
        TourStateEventArgs args)
    {
        int stayingInterval = args.TourState.StayingInterval;

        _stateTimer.Interval
            = TimeSpan.FromSeconds(stayingInterval);
    }

    private void OnStateTimerTick(
        object sender, EventArgs e)
    {
        _tourPlayer.MoveToNextState();
    }

    private void OnResumeTimerTick(
        object sender, EventArgs e)
    {
        // Stopped first, so each ScheduleResume leads to a single resume.
        _resumeTimer.Stop();

        _tourPlayer.ContinueTour();

        _stateTimer.IsEnabled = true;
    }
}
