using System;
using System.Threading;

namespace Gardalor.Util
{
    /// <summary>
    /// A worker thread function; it receives the start parameter and the token that asks it to stop.
    /// </summary>
    public delegate void ThreadWorkFunc(ThreadArgs threadArgs);

    /// <summary>
    /// A background thread that runs a ThreadWorkFunc with ThreadArgs. InterruptAndStop cancels the
    /// token, interrupts the thread and, when it does not end in time, aborts it. Interrupt and abort
    /// end the function quietly.
    /// </summary>
    public class ThreadWrapper
    {
        private const int StopWaitMs = 5000;

        private readonly Thread _thread;
        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        private readonly ThreadWorkFunc _workFunc;
        private readonly object _parameter;

        private ThreadWrapper(object parameter, ThreadWorkFunc workFunc, string name, ThreadPriority priority, int maxStackSize)
        {
            if (workFunc == null)
            {
                throw new ArgumentNullException("workFunc");
            }
            _workFunc = workFunc;
            _parameter = parameter;
            _thread = maxStackSize > 0 ? new Thread(ThreadFunc, maxStackSize) : new Thread(ThreadFunc);
            _thread.Name = name;
            _thread.IsBackground = true;
            _thread.Priority = priority;
        }

        public bool IsAlive
        {
            get { return _thread.IsAlive; }
        }

        public int ManagedThreadId
        {
            get { return _thread.ManagedThreadId; }
        }

        public static ThreadWrapper Run(ThreadWorkFunc workFunc)
        {
            return Run(workFunc, null);
        }

        public static ThreadWrapper Run(ThreadWorkFunc workFunc, string name)
        {
            return RunWithParameter(null, workFunc, name, ThreadPriority.Normal, 0);
        }

        public static ThreadWrapper Run(ThreadWorkFunc workFunc, string name, int maxStackSize)
        {
            return RunWithParameter(null, workFunc, name, ThreadPriority.Normal, maxStackSize);
        }

        public static ThreadWrapper Run(ThreadWorkFunc workFunc, string name, ThreadPriority priority)
        {
            return RunWithParameter(null, workFunc, name, priority, 0);
        }

        public static ThreadWrapper Run(ThreadWorkFunc workFunc, string name, ThreadPriority priority, int maxStackSize)
        {
            return RunWithParameter(null, workFunc, name, priority, maxStackSize);
        }

        public static ThreadWrapper RunWithParameter(object parameter, ThreadWorkFunc workFunc, string name)
        {
            return RunWithParameter(parameter, workFunc, name, ThreadPriority.Normal, 0);
        }

        public static ThreadWrapper RunWithParameter(object parameter, ThreadWorkFunc workFunc, string name, int maxStackSize)
        {
            return RunWithParameter(parameter, workFunc, name, ThreadPriority.Normal, maxStackSize);
        }

        public static ThreadWrapper RunWithParameter(object parameter, ThreadWorkFunc workFunc, string name, ThreadPriority priority, int maxStackSize)
        {
            var wrapper = new ThreadWrapper(parameter, workFunc, name, priority, maxStackSize);
            wrapper._thread.Start();
            return wrapper;
        }

        /// <summary>
        /// True when the thread ended within the timeout.
        /// </summary>
        public bool Join(int millisecondsTimeout)
        {
            return _thread.Join(millisecondsTimeout);
        }

        /// <summary>
        /// Called from the thread itself it only cancels the token, so the function returns on its
        /// next check.
        /// </summary>
        public void InterruptAndStop()
        {
            _cancellationTokenSource.Cancel();
            if (Thread.CurrentThread == _thread || !_thread.IsAlive)
            {
                return;
            }
            _thread.Interrupt();
            if (!_thread.Join(StopWaitMs))
            {
                _thread.Abort();
            }
        }

        private void ThreadFunc()
        {
            try
            {
                _workFunc(new ThreadArgs(_parameter, _cancellationTokenSource.Token));
            }
            catch (ThreadInterruptedException)
            {
            }
            catch (ThreadAbortException)
            {
                Thread.ResetAbort();
            }
        }
    }
}
