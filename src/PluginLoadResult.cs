/*
 * Pairs the loaded plugin assemblies with their load errors. The errors are always wrapped in an
 * AggregateException, so LoadErrors is non-null even when nothing failed, and callers should test
 * InnerExceptions.Count.
 */
using System;
using System.Collections.Generic;

internal class PluginLoadResult
{
    public IEnumerable<IGardalorAssembly> LoadedPlugins
    {
        get
        {
            return _loadedPlugins;
        }
    }

    public AggregateException LoadErrors
    {
        get
        {
            return _loadErrors;
        }
    }

    readonly IEnumerable<IGardalorAssembly> _loadedPlugins;
    readonly AggregateException _loadErrors;

    public PluginLoadResult(IEnumerable<IGardalorAssembly> loadedPlugins,
        IEnumerable<Exception> errors)
    {
        _loadedPlugins = loadedPlugins;
        _loadErrors = new AggregateException(errors);
    }
}
