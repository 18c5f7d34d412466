using System;
using System.Windows.Threading;
using CommonTools;
using CommonTools.QoS.TimersTree;
using log4net;

/// <summary>
/// Timers are created stopped, so callers must start the returned handle themselves.
/// </summary>
public interface IDispatcherInvoker
{
    /// <summary>
    ///     Just adds new timer by making timer item token. Start method should be called manually
    /// </summary>
    /// <param name="interval">Timer interval</param>
    /// <param name="priority">priority</param>
    /// <param name="timerEventHandler">event to track</param>
    /// <param name="log">logger of caller</param>
    DispatcherTimerHandle InvokeLater(TimeSpan interval, DispatcherPriority priority, EventHandler timerEventHandler, IUiDispatcher log);
}
