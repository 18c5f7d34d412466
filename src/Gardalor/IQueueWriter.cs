/*
 * Producer side of a queue: enqueue items and check whether the queue is disposed.
 */
namespace Gardalor {
    public interface IQueueWriter<T> {
        void Enqueue(T data);

        bool IsDisposed { get; }
    }
}
