using System.Threading;

namespace Gardalor.Util
{
    public static class ThreadUtils
    {
        /// <summary>
        /// The stack size worker threads are created with: 0, the runtime's default (no settings
        /// source for it stands in this build).
        /// </summary>
        public static int ThreadMaxStackSize
        {
            get { return 0; }
        }

        /// <summary>
        /// Threads are background threads, so they do not keep the process alive. Their stack size
        /// is ThreadMaxStackSize.
        /// </summary>
        public static Thread CreateThread(ThreadStart threadStart, string name, ThreadPriority priority)
        {
            return new Thread(threadStart, ThreadMaxStackSize)
            {
                Name = name,
                IsBackground = true,
                Priority = priority
            };
        }

        public static Thread CreateThread(ThreadStart threadStart, string name)
        {
            return CreateThread(threadStart, name, ThreadPriority.Normal);
        }

        public static Thread CreateThread(ParameterizedThreadStart threadStart, string name, ThreadPriority priority)
        {
            return new Thread(threadStart, ThreadMaxStackSize)
            {
                Name = name,
                IsBackground = true,
                Priority = priority
            };
        }

        public static Thread CreateThread(ParameterizedThreadStart threadStart, string name)
        {
            return CreateThread(threadStart, name, ThreadPriority.Normal);
        }

        public static void StartThread(ThreadStart threadStart, string name)
        {
            CreateThread(threadStart, name).Start();
        }

        public static void StartThread(ThreadStart threadStart, string name, ThreadPriority priority)
        {
            CreateThread(threadStart, name, priority).Start();
        }

        public static void StartThread(ParameterizedThreadStart threadStart, string name, object parameter)
        {
            CreateThread(threadStart, name).Start(parameter);
        }

        /// <summary>
        /// An interrupt ends the sleep early instead of throwing.
        /// </summary>
        public static void SleepSmart(int msTimeout)
        {
            try
            {
                Thread.Sleep(msTimeout);
            }
            catch (ThreadInterruptedException)
            {
            }
        }

        /// <summary>
        /// Interrupt wakes a thread blocked in Sleep, Wait or Join, and Abort then ends it.
        /// </summary>
        public static void SleepInterruptAndAbort(Thread thread)
        {
            if (thread != null && thread.IsAlive)
            {
                thread.Interrupt();
                thread.Abort();
            }
        }

        /// <summary>
        /// This returns true when the thread is null or already finished. It returns false on
        /// timeout, and also when the calling thread is interrupted while waiting, since Join then
        /// throws and the method falls through to true.
        /// </summary>
        public static bool TryJoin(Thread thread, int waitMs)
        {
            if (thread != null && thread.IsAlive)
            {
                try
                {
                    return thread.Join(waitMs);
                }
                catch (ThreadInterruptedException)
                {
                }
            }
            return true;
        }
    }

}
