/*
 * Starts named long-running tasks and tracks them in a concurrent bag, so callers can wait for all
 * of them, list the names still pending, or forget them. Waiting calls take a snapshot of the bag,
 * so tasks started afterwards are not included.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Gardalor.Util.TaskUtility;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace Gardalor.Util
{
    public class TaskAggregator
    {
        private class  NamedTask
        {
            public string ActionName { get; }
            public Task Action { get; }
            
            
            public NamedTask(string actionName, Task action)
            {
                ActionName = actionName;
                Action = action;
            }
        }
        
        private ConcurrentBag<NamedTask> _namedTasks = new ConcurrentBag<NamedTask>();

        public void StartNew(string actionName, Action taskAction)
        {
            // LongRunning on the default scheduler hints that a dedicated thread should be used
            // instead of a pool thread.
            Task task = Task.Factory.StartNew(taskAction, CancellationToken.None,TaskCreationOptions.LongRunning, TaskScheduler.Default);
            NamedTask namedTask = new NamedTask(actionName, task);
            _namedTasks.Add(namedTask);
        }
        
        public bool WaitAll(int timeoutMs)
        {
            // Returns false on timeout, and a faulted or canceled task makes Task.WaitAll throw an
            // AggregateException.
            return Task.WaitAll(_namedTasks.Select(x=>x.Action).ToArray(), timeoutMs);           
        }


        public Task<bool> WaitAllAsync(int timeoutMs)
        {
            return TaskLauncher.RunLongRunningTaskAsync(() => WaitAll(timeoutMs));
        }

        public Task WhenAll()
        {
            return Task.WhenAll(_namedTasks.Select(x=>x.Action).ToArray());
        }
        
        [Pure]
        public List<string> GetNotCompletedActionNames()
        {
            List<string> result = new List<string>();
            
            foreach (NamedTask namedTask in _namedTasks)
            {
                TaskStatus status = namedTask.Action.Status;
                // Canceled, Faulted and RanToCompletion count as finished. Any other status, such
                // as Running or WaitingToRun, keeps the name in the list, and duplicate names
                // appear once per task.
                switch (status)
                {
                    case TaskStatus.Canceled:
                    case TaskStatus.Faulted:
                    case TaskStatus.RanToCompletion:
                        break;
                    default:
                        result.Add(namedTask.ActionName);
                        break;
                }
            }

            return result;
        }

        public void Clear()
        {
            NamedTask rem;
            // Only the references are dropped; tasks that are still running keep running.
            while (_namedTasks.TryTake(out rem))
            {
            }
        }
    }
}
