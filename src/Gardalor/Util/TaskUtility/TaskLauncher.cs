/*
 * Starts work on background tasks and turns most exceptions into log entries instead of faults.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
namespace Gardalor.Util.TaskUtility
{
    public static class TaskLauncher
    {
        #region Public methods

        /// <summary>
        /// The async lambda is passed to the Task constructor as an Action, so it runs as async
        /// void. The started task finishes at the first incomplete await and nothing is returned,
        /// which is why every exception is caught inside the lambda. Cancellation exceptions are
        /// dropped silently; anything else is logged with exceptionMessage.
        /// </summary>
        public static void LaunchTask(Func<Task> workFunc, string exceptionMessage = "Exception during task execution")
        {
            var task = new Task(async () =>
            {
                try
                {
                    await workFunc();
                }
                catch (TaskCanceledException)
                {

                }
                catch (OperationCanceledException)
                {

                }
                catch (Exception ex)
                {
                    LogHost.LogException(ex, exceptionMessage);
                }
            });
            task.Start();
        }

        public static Task RunLongRunningTaskAsync(Action workAction, string exceptionMessage = "Exception during task execution")
        {
            // LongRunning hints that the scheduler should use a dedicated thread. Only
            // TaskCanceledException is swallowed; other exceptions, including a plain
            // OperationCanceledException, are logged, and the returned task completes normally.
            var task = new Task(() =>
            {
                try
                {
                    workAction();
                }
                catch (TaskCanceledException)
                {
                    // this can be thrown as a result of task cancellation
                }
                catch (Exception ex)
                {
                    LogHost.LogException(ex, exceptionMessage);
                }
            }, TaskCreationOptions.LongRunning);
            task.Start();
            return task;
        }

        public static Task RunLongRunningTaskAsync(Action workAction, CancellationToken cancellationToken,
            string exceptionMessage = "Exception during task execution")
        {
            var task = new Task(() =>
            {
                try
                {
                    workAction();
                }
                catch (TaskCanceledException)
                {
                    // this can be thrown as a result of task cancellation
                }
                catch (Exception ex)
                {
                    LogHost.LogException(ex, exceptionMessage);
                }
            }, TaskCreationOptions.LongRunning);
            task.Start();
            return task;
        }

        public static Task<TResult> RunLongRunningTaskAsync<TResult>(Func<TResult> workFunction)
        {
            // No exception handling here: an exception from workFunction faults the returned task
            // and resurfaces when it is awaited or its Result is read.
            var task = new Task<TResult>(workFunction, TaskCreationOptions.LongRunning);
            task.Start();
            return task;
        }

        public static TResult RunTaskSynchronously<TResult>(Func<Task<TResult>> workFunction)
        {
            // Task.Run unwraps the inner task and starts workFunction on a pool thread without the
            // caller's synchronization context. GetResult blocks the caller and rethrows the
            // original exception rather than an AggregateException.
            var task = Task.Run(workFunction);
            return task.GetAwaiter().GetResult();
        }

        #endregion
    }
}
