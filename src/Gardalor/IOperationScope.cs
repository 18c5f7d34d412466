/*
 * Disposable scope whose Start and Finish calls mark an operation's bounds.
 */
namespace Gardalor
{
    using System;

    public interface IOperationScope : IDisposable
    {
        void Finish();
        void Start();
    }
}
