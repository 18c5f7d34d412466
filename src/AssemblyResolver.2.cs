/*
 * Resolves assembly-load requests for the current AppDomain from a list of assemblies added
 * through TrackAssembly. It hooks AssemblyResolve when constructed and unhooks it on Dispose. A
 * request is matched first by exact full name, then by simple name ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

internal class AssemblyResolver : IDisposable
{
    private readonly List<Assembly> _preRegistratedAssemblies;
    private readonly AppDomain _currentDomain;

    public AssemblyResolver()
    {
        this._currentDomain = AppDomain.CurrentDomain;
        this._currentDomain.AssemblyResolve += this.OnAssemblyResolving;
        this._preRegistratedAssemblies = new List<Assembly>();
    }

    public void Dispose()
    {
        this._currentDomain.AssemblyResolve -= this.OnAssemblyResolving;
        this._preRegistratedAssemblies.Clear();
    }

    /// <summary>
    /// Duplicates are kept, and on lookup the earliest added match is returned.
    /// </summary>
    public void TrackAssembly(Assembly assembly)
    {
        this._preRegistratedAssemblies.Add(assembly);
    }

    private Assembly OnAssemblyResolving(object sender, ResolveEventArgs args)
    {
        foreach (var assembly in this._preRegistratedAssemblies)
        {
            if (assembly.FullName == args.Name)
            {
                return assembly;
            }
        }

        // The fallback compares only the simple name (the part before the first comma), so a
        // different version or key still matches.
        var stringIndex = args.Name.IndexOf(',');
        if (stringIndex != -1)
        {
            var name = args.Name.Substring(0, stringIndex);
            return this._preRegistratedAssemblies.FirstOrDefault(a => string.Equals(a.GetName().Name, name, StringComparison.OrdinalIgnoreCase));
        }

        // A null result leaves the request unresolved by this handler, and a name with no comma
        // gets only the exact full-name pass.
        return null;
    }
}
