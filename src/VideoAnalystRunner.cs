/*
 * Runs a set of video analysts on one background thread. Start groups dependent analysts by base
 * analyst, wraps each group in a MotionGatedAnalyst and every other analyst in a
 * VideoAnalystAdapter, fills a pool of reusable frames and starts the thread. QueueFrame fills a
 * pooled frame, hands one shared reference to every executor and wakes the worker. Work keeps
 * asking executors to start processing and waits up to 500 ms when none did. Stop clears the
 * running flag, joins the thread and waits for executor tasks.
 */
using Gardalor.Analysis;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

public class VideoAnalystRunner
{
    #region Константы

    private const int WaitPeriodMsec = 500;
    private const int ThreadJoinTimeoutMsec = 1000;
    private const int TasksWaitTimeoutMsec = 5000;

    #endregion // Константы

    #region Поля

    private List<QueuedAnalysisBase> _executors;

    /// <summary>
    /// Set by QueueFrame, reset and waited on by Work, so a new frame wakes the worker before its
    /// timeout.
    /// </summary>
    private readonly ManualResetEventSlim _frameQueuedEvent = new ManualResetEventSlim(false);

    /// <summary>
    /// Written by Start, Stop and the worker's error path and read in the worker loop on another
    /// thread, hence volatile.
    /// </summary>
    private volatile bool _isRunning = false;

    private Gardalor.Util.ThreadWrapper _executionThreadWrapper;

    private MotionAnalysisFrame[] _frames;
    private int _framesCount;

    #endregion // Поля
    #region Свойства

    public int ExecutorsCount
    {
        get
        {
            return _executors?.Count ?? 0;
        }
    }
    #endregion // Свойства

    public void Start(string channelName, IReadOnlyList<VideoAnalyst> analysts, IReadOnlyDictionary<Guid, BaseVideoAnalyst> baseAnalysts)
    {
        if (_isRunning)
            return;
        
        // With no analysts no thread starts and a later Stop returns at once.
        if (analysts == null || analysts.Count == 0) return;

        CreateExecutors(channelName, analysts, baseAnalysts);
        StartThread();
    }

    private void CreateExecutors(string channelName, IReadOnlyList<VideoAnalyst> analysts, IReadOnlyDictionary<Guid, BaseVideoAnalyst> baseAnalysts)
    {
        int executorsCount = analysts.Count;

        _executors = new List<QueuedAnalysisBase>(executorsCount);

        var dependedAnalystDictionary = new Dictionary<Guid, List<DependentVideoAnalyst>>();

        foreach (var analyzer in analysts)
        {
            if (analyzer is DependentVideoAnalyst dependedAnalyzer)
            {
                var baseAnalystId = dependedAnalyzer.BaseAnalystId;
                if (dependedAnalystDictionary.ContainsKey(baseAnalystId))
                {
                    dependedAnalystDictionary[baseAnalystId].Add(dependedAnalyzer);
                }
                else
                {
                    dependedAnalystDictionary[baseAnalystId] = new List<DependentVideoAnalyst> { dependedAnalyzer };
                }
            }
            else
            {
                _executors.Add(new VideoAnalystAdapter(analyzer));
            }
        }

        foreach (var item in dependedAnalystDictionary)
        {
            var analystId = item.Key;
            var dependedAnalysts = item.Value;
            // The indexer throws KeyNotFoundException if a dependent analyst's base id is not in
            // baseAnalysts.
            var baseAnalyst = baseAnalysts[analystId];

            _executors.Add(new MotionGatedAnalyst(channelName, baseAnalyst, dependedAnalysts));
        }

        // The pool size is twice the executor count plus one, so 3 executors give 7 frames.
        _framesCount = _executors.Count * 2 + 1;
        _frames = new MotionAnalysisFrame[_framesCount];

        for (int i = 0; i < _framesCount; ++i)
        {
            _frames[i] = new MotionAnalysisFrame();
        }

    }

    private void StartThread()
    {
        _isRunning = true;
        _executionThreadWrapper = Gardalor.Util.ThreadWrapper.Run(Work, "AnalystsExecutors", Gardalor.Util.ThreadUtils.ThreadMaxStackSize);
    }

    public void Stop()
    {
        if (!_isRunning) return;

        _isRunning = false;

        // The worker gets up to 1 s to leave its loop after the flag clears before it is
        // interrupted.
        if (!_executionThreadWrapper.Join(ThreadJoinTimeoutMsec))
        {
            _executionThreadWrapper.InterruptAndStop();
        }

        // Executors with no task are skipped; if the rest run past 5 s a TimeoutException is
        // thrown, with _isRunning already false.
        if (!Task.WaitAll(_executors.Select(executor => executor.WorkerTask).Where(task => task != null).ToArray(), TasksWaitTimeoutMsec))
        {
            throw new TimeoutException("Failed to wait for the completion of analysts");
        }
    }

    public void QueueFrame(IFrameData frameData, IDecodedFrame decodedFrame, MotionMap motionMap, MotionDetectorAdapter motionDetector)
    {
        if (!_isRunning) return;

        MotionAnalysisFrame userData = null;

        // Takes the first pooled frame that accepts the new data; if none accepts, userData is
        // left as the pool's last frame.
        for (int i = 0; i < _framesCount; ++i)
        {
            userData = _frames[i];
            if (userData.UpdateFrame(frameData, decodedFrame, motionMap, motionDetector))
            {
                break;
            }
        }
        
        // The reference is disposed once every executor has been given it.
        using (var userDataRef = new Gardalor.DataReference<MotionAnalysisFrame>(userData))
        {
            foreach (var executor in _executors)
            {
                executor.QueueFrame(userDataRef);
            }
        }

        _frameQueuedEvent.Set();
    }

    private void Work(Gardalor.Util.ThreadArgs threadArgs)
    {
        try
        {
            while (threadArgs.IsNotCanceled && _isRunning)
            {

                bool allDone = false;

                foreach (var executor in _executors)
                {
                    // The call comes before the || so every executor is tried on each pass, even
                    // after one returns true.
                    allDone = executor.TryStartProcessing() || allDone;
                }

                // ЕСЛИ СИГНАЛ УСТАНОВЛЕН, УБРАТЬ В НЕУСТАНОВЛЕННОЕ СОСТОЯНИЕ
                if (!allDone)
                {
                    // Reset comes before Wait so a set from an earlier frame does not end the wait
                    // early; a frame queued after the reset still wakes it.
                    _frameQueuedEvent.Reset();
                    _frameQueuedEvent.Wait(WaitPeriodMsec);
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception ends the loop; it is logged, _isRunning is cleared and the thread exits.
            _isRunning = false;
            LogHost.LogException(ex, "An error occurred in the AnalisySexecution stream");
        }
    }
}
