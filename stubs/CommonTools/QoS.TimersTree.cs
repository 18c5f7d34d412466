// Stand-in for the outside CommonTools library (namespace CommonTools.QoS.TimersTree): only what src/ uses.
using System;
using System.Windows.Threading;

namespace CommonTools.QoS.TimersTree
{
    /// <summary>
    /// A timer item run on a dispatcher: made stopped, it calls its handler every interval once Start
    /// is called, until Stop.
    /// </summary>
    public class DispatcherTimerHandle
    {
        private readonly DispatcherTimer _timer;

        public DispatcherTimerHandle(TimeSpan interval, DispatcherPriority priority, EventHandler timerEventHandler, Dispatcher dispatcher)
        {
            _timer = new DispatcherTimer(priority, dispatcher) { Interval = interval };
            _timer.Tick += timerEventHandler;
        }

        public void Start()
        {
            _timer.Start();
        }

        public void Stop()
        {
            _timer.Stop();
        }
    }
}
