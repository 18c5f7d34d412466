/*
 * Fans each incoming frame out to a set of analyst executors and drives them from one background
 * thread. Process stores the frame in a free pooled AnalysisFrame, lets every executor queue its
 * own referenced copy, drops its own reference and signals the loop. ExecutionLoop keeps asking
 * each executor to start its next frame and waits on the event when none started. Start must run
 * before Process or the loop do anything, and Stop ends the thread and waits for the running
 * analyst tasks.
 */
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

public class AnalystScheduler
{
    private const int IdleWaitTimeout = 500;
    private const int ThreadJoinTimeout = 1000;

    public const int AnalystsStopTimeout = 5000;

    private List<AnalystExecutor> _executors;

    private volatile bool _isRunning;
    private Thread _thread;

    private readonly ManualResetEventSlim _newDataEvent = new ManualResetEventSlim(false);
    private AnalysisFrame[] _frames;
    private int _framesCount;
    public int GetFramesCount()
    {
        if (_isRunning == false)
            return 0;
        return _framesCount;
    }

    public void Start(List<VideoAnalyst> analysts)
    {
        if (_isRunning)
            return;

        if (analysts == null || analysts.Count == 0)
        {
            return;
        }

        CreateExecutors(analysts);
        StartThread();
    }

    private void CreateExecutors(List<VideoAnalyst> analysts)
    {
        var analysersCount = analysts.Count;
        _executors = new List<AnalystExecutor>(analysersCount);
        foreach (var analyst in analysts)
            _executors.Add(new AnalystExecutor(analyst));

        // Each executor can pin four frames, plus one slot for the frame being stored; two
        // analysts give 2 * 4 + 1 = 9 slots.
        _framesCount = (_executors.Count * AnalystExecutor.GetFramesCount()) + 1;
        _frames = new AnalysisFrame[_framesCount];
        for (int index = 0; index < _framesCount; ++index)
            _frames[index] = new AnalysisFrame();
    }

    private void StartThread()
    {
        _thread = ThreadUtils.CreateThread(ExecutionLoop, "AnalystsExecutors");
        _isRunning = true;
        _thread.Start();
    }

    public void Stop()
    {
        if (_isRunning == false)
            return;

        _isRunning = false;
        // The thread gets one second to leave the loop before it is forced down, and running tasks
        // then get five seconds before a TimeoutException.
        if (!_thread.Join(ThreadJoinTimeout))
            ThreadUtils.SleepInterruptAndAbort(_thread);

        if (!Task.WaitAll(_executors.Select(executor => executor.CurrentTask).Where(task => task != null).ToArray(), AnalystsStopTimeout))
            throw new TimeoutException("Не удалось дождаться завершения работы аналитиков");
    }

    public void Process(IEncodedFrame image, IDecodedVideoFrame rgbImage, MotionMap motionMap, MotionDetectorBase2 backMap)
    {
        if (_isRunning == false)
            return;

        AnalysisFrame data = null;
        for (int index = 0; index < _framesCount; index++)
        {
            data = _frames[index];
            if (data.TrySet(image, rgbImage, motionMap, backMap))
                break;
        }

        // Each executor keeps its own referenced copy, so the scheduler's reference is released
        // once those copies are made.
        using (DataReference<AnalysisFrame> analysts = new DataReference<AnalysisFrame>(data))
        {
            foreach (var analyst in _executors)
                analyst.Process(analysts);
        }

        _newDataEvent.Set();
    }

    private void ExecutionLoop()
    {
        try
        {
            while (_isRunning)
            {
                bool full = false;
                foreach (var analyst in _executors)
                    full = analyst.TryStartNext() | full;

                // When no executor started work, wait for new data or for 500 ms, whichever comes
                // first.
                if (!full)
                {
                    _newDataEvent.Reset();
                    _newDataEvent.Wait(IdleWaitTimeout);
                }
            }
        }
        catch (Exception ex)
        {
            _isRunning = false;
            LogHost.LogException(ex, "Произошла ошибка в потоке AnalisysExecution");
        }
    }
}
