using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

/// <summary>
/// This service is designed to explicitly sing out the assemblies in the event of a misfire.
/// For example, when working with dlls that store in a separate folder, helps to resolve out them.
/// </summary>
internal class AssemblyResolver : IDisposable
{
    #region Fields

    private readonly List<Assembly> _assemblies;

    private readonly AppDomain _appDomain;

    #endregion

    #region Constructors and destructor

    public AssemblyResolver()
    {
        _appDomain = AppDomain.CurrentDomain;
        // Subscribed for the whole lifetime of this object; Dispose must run to detach it, or the
        // handler keeps this instance alive.
        _appDomain.AssemblyResolve += OnAssemblyResolve;
        _assemblies = new List<Assembly>();
    }

    #endregion

    #region Implementation of IDisposable

    public void Dispose()
    {
        _appDomain.AssemblyResolve -= OnAssemblyResolve;
        _assemblies.Clear();
    }

    #endregion

    public void RegisterAssembly(Assembly assembly)
    {
        _assemblies.Add(assembly);
    }

    /// <summary>
    /// An exact full-name match wins; otherwise the simple name before the first comma is matched
    /// against each assembly's simple name, so any version or culture of that assembly is accepted.
    /// </summary>
    private Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
    {
        foreach (Assembly assembly in _assemblies)
            if (assembly.FullName == args.Name)
                return assembly;

        int symbol = args.Name.IndexOf(',');
        if (symbol != -1)
        {
            string assemblyName = args.Name.Substring(0, symbol);
            // The simple names must be equal; the first registered candidate is returned.
            return _assemblies.FirstOrDefault(candidate => string.Equals(candidate.GetName().Name, assemblyName.Trim(), StringComparison.OrdinalIgnoreCase));
        }
        // Null lets the runtime go on with its normal failure for this load.
        return null;
    }
}
