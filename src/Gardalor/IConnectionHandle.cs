/*
 * Disposable connection handle that also offers an explicit Close.
 */
namespace Gardalor
{
    using System;

    public interface IConnectionHandle : IDisposable
    {
        void Close();
    }
}
