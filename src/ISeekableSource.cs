/*
 * Disposable source that also offers an explicit Close call.
 */
using System;


public interface ISeekableSource : IDisposable
{
    void Close();
}
