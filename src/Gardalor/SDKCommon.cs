using System.Threading;
using System.Windows.Threading;

namespace Gardalor
{
    /// <summary>
    /// Defaults shared by the plug-in side of the program: the priority its dispatcher timers and its
    /// worker threads run at.
    /// </summary>
    public static class SDKCommon
    {
        public const DispatcherPriority DefaultPluginDispatcherPriority = DispatcherPriority.Normal;

        public const ThreadPriority DefaultPluginThreadPriority = ThreadPriority.Normal;
    }
}
