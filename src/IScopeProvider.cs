using Gardalor.NewArchive;
using System;

/// <summary>
/// Creates DB connections
/// </summary>
public interface IScopeProvider : IDisposable
{
    /// <summary>
    /// Read-only unless readOnly is false.
    /// </summary>
    IEncodedFrame CreateScope(bool readOnly = true);
    /// <summary>
    /// This overload takes a timeout in milliseconds.
    /// </summary>
    IEncodedFrame CreateScope(int millisecondsTimeoun);
}
