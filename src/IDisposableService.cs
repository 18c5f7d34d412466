/*
 * Combines IService with IDisposable and adds access to a log writer.
 */
#region

using System;
using Gardalor;
using Gardalor.Config;

#endregion

public interface IDisposableService : IService, IDisposable
{
    ILogWriter GetLogWriter();
}
