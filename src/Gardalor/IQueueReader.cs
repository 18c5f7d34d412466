/*
 * Consumer side of a queue: dequeue one item or all items, each either blocking, with a
 * millisecond timeout, or handing back a wait handle. SetNotifyData registers a callback posted
 * through a SynchronizationContext, with a flag limiting it to the empty case. The group name and
 * client-server flag are settable.
 */
using System.Threading;

namespace Gardalor {
    using System.Collections.Generic;

    public interface IQueueReader<T> {
        T Dequeue();

        T Dequeue(int millisecondTimeout);

        T Dequeue(out WaitHandle waitHandle);

        List<T> DequeueAll();
        
        List<T> DequeueAll(int millisecondTimeout);
        
        List<T> DequeueAll(out WaitHandle waitHandle);

        void SetNotifyData(SynchronizationContext context, SendOrPostCallback handler, bool onlyWhenEmpty);

        WaitHandle GetWaitHandle();

        bool HasData { get; }

        string GroupName { get; set; }
        bool IsClientServerQueue { get; set; }

        void Dispose();
    }
}
