/*
 * Adds an awaitable dequeue to DataQueue. The method first calls the normal Dequeue. Only when
 * that call hands back a wait handle does it wait on the handle asynchronously, and then it tries
 * Dequeue once more.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Gardalor
{
    using Util;

    public class AsyncDataQueue<T> : DataQueue<T>
    {
        public AsyncDataQueue(int maxItemsSize, bool needFullDecode = false, bool isVisualizatorQueue = false)
            : base(maxItemsSize, needFullDecode, isVisualizatorQueue)
        {
        }

        public AsyncDataQueue(int maxItemsSize, string groupName, bool needFullDecode = false, bool isVisualizatorQueue = false)
            : base(maxItemsSize, groupName, needFullDecode, isVisualizatorQueue)
        {
        }

        public AsyncDataQueue(int maxItemsSize, int denyToEnqueueSize, string groupName, bool needFullDecode = false, bool isVisualizatorQueue = false) 
            : base(maxItemsSize, denyToEnqueueSize, groupName, needFullDecode, isVisualizatorQueue)
        {
        }

        public async Task<T> DequeueAsync(CancellationToken token)
        {
            WaitHandle waitHandle;
            var result = Dequeue(out waitHandle);

            // With no handle, the first result is final.
            if (waitHandle == null)
            {
                return result;
            }

            // If cancellation has already been requested, it returns the first result without
            // waiting.
            if (token.IsCancellationRequested)
            {
                return result;
            }

            var waitResult = await WaitForItemAsync(waitHandle, token);

            // On a false wait it keeps the first result. It makes only one retry and ignores the
            // wait handle that comes back from it.
            if (waitResult)
            {
                result = Dequeue(out waitHandle);
            }

            return result;
        }


        /// <summary>
        /// Turns TaskCanceledException into false, so cancelling the token makes DequeueAsync
        /// return instead of throw.
        /// </summary>
        private static async Task<bool> WaitForItemAsync(WaitHandle waitHandle, CancellationToken token)
        {
            var isSuccess = false;
            
            try
            {
                isSuccess = await waitHandle.WaitOneAsync(token);
            }
            catch (TaskCanceledException)
            {
                return false;
            }

            return isSuccess;
        }
    }
}
