/*
 * Fans decoded frames out to video analysts. Start builds one AnalystExecutor per analyst and a
 * shared pool of FrameJob slots, then starts a background thread. Dispatch loads a frame into a
 * free slot, offers it to every executor and signals that thread, which asks each executor to
 * start its next queued frame and sleeps when none could. Stop clears the shared running flag and
 * then waits for the thread and the tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Util;

public class AnalysisDispatcher
{
    #region Public methods
    /// <summary>
    /// Ignored while already running, or when the list is null or empty.
    /// </summary>
    public void Start(List<VideoAnalyst> analysts)
    {
        if (_isRunning)
        {
            return;
        }

        if (analysts == null || analysts.Count == 0)
        {
            return;
        }

        CreateExecutors(analysts);
        StartAnalysysing();
    }

    public void Stop()
    {
        if (!_isRunning)
        {
            return;
        }

        _isRunning = false;

        //analisysing thread
        if (!_executeAnalisysThread.Join(_joinWaitingTime))
        {
            // Reached only if the loop has not seen the cleared flag within one second.
            ThreadUtils.SleepInterruptAndAbort(_executeAnalisysThread);
        }

        //tasks
        if (!Task.WaitAll(_executors.Select(executor => executor.CurrentTask).Where(task => task != null).ToArray(), WaitAllTimeoutMs))
        {
            throw new TimeoutException("Не удалось дождаться завершения работы аналитиков");
        }
    }

    public void Dispatch(IDecodedFrame frame, IVideoFrame2 rtFrame, MotionMap map, BackgroundModel pointers)
    {
        if (!_isRunning)
        {
            return;
        }

        FrameJob managedFrameData = null;
        // Takes the first slot whose TryLoad succeeds, i.e. one that is not holding an earlier
        // frame.
        for (int i = 0; i < _frameCount; i++)
        {
            managedFrameData = _frames[i];
            if (managedFrameData.TryLoad(frame, rtFrame, map, pointers))
            {
                break;
            }
        }

        // Executors take their own referenced copies, and the using then drops the dispatcher's
        // reference.
        using (DataReference<FrameJob> refFrame = new DataReference<FrameJob>(managedFrameData))
        {
            foreach (AnalystExecutor executor in _executors)
            {
                executor.Enqueue(refFrame);
            }
        }

        _newFrameArriveEvent.Set();
    }
    #endregion

    #region Private methods
    private void CreateExecutors(List<VideoAnalyst> analysts)
    {
        int analystsAmount = analysts.Count;
        _executors = new List<AnalystExecutor>(analystsAmount);
        foreach (VideoAnalyst a in analysts)
        {
            _executors.Add(new AnalystExecutor(a));
        }

        // Gives room for each executor's three queued frames and one in analysis, plus a spare: 2
        // analysts give 2 * 4 + 1 = 9 slots.
        _frameCount = (_executors.Count * AnalystExecutor.JobsPerExecutor()) + 1;
        _frames = new FrameJob[_frameCount];
        for (int i = 0; i < _frameCount; i++)
        {
            _frames[i] = new FrameJob();
        }
    }

    private void StartAnalysysing()
    {
        _executeAnalisysThread = ThreadUtils.CreateThread(ExecuteAnalisys, "AnalystsExecutors");
        // Set before Start so the loop does not exit on its first check.
        _isRunning = true;
        _executeAnalisysThread.Start();
    }

    private void ExecuteAnalisys()
    {
        try
        {
            while (_isRunning)
            {
                bool result = false;
                foreach (AnalystExecutor e in _executors)
                {
                    // The non-short-circuit | gives every executor a chance to start a task.
                    result = e.TryStartNext() | result;
                }

                if (!result)
                {
                    // Waits only when nothing started, and the 500 ms timeout also makes the loop
                    // recheck _isRunning.
                    _newFrameArriveEvent.Reset();
                    _newFrameArriveEvent.Wait(_newFrameArriveWaitingTime);
                }
            }
        }
        catch (Exception e)
        {
            // An exception ends the loop and marks the dispatcher stopped, so Dispatch ignores
            // later frames.
            _isRunning = false;
            ErrorLogger.Error(e, "Произошла ошибка в потоке AnalisysExecution");
        }
    }

    public int GetJobCount()
    {
        if (!_isRunning)
        {
            return 0;
        }
        return _frameCount;
    }
    #endregion

    #region Private constants
    private const int _newFrameArriveWaitingTime = 500;

    private const int _joinWaitingTime = 1000;

    public const int WaitAllTimeoutMs = 5000;
    #endregion

    #region Private fields
    private readonly ManualResetEventSlim _newFrameArriveEvent = new ManualResetEventSlim(false);

    private List<AnalystExecutor> _executors;

    private volatile bool _isRunning;

    private Thread _executeAnalisysThread; 

    private FrameJob[] _frames;

    private int _frameCount;
    #endregion
}
