/*
 * A disposable session with Start and Stop calls.
 */
#region

using System;

#endregion

public interface ISessionControl : IDisposable
{
    void Start();
    void Stop();
}
