/*
 * Keeps one process-wide RegistryContext that any caller can read or replace.
 */
using System;

[Obsolete]
public static class LegacyRegistry
{
    private static RegistryContext _context;

    [Obsolete]
    public static RegistryContext Context
    {
        get { return _context; }
        set { _context = value; }
    }
}
