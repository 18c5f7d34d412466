/*
 * Resolves a Guid to a name and reports whether a name exists for that Guid.
 */
using System;

public interface INameResolver
{
    string ResolveName(Guid id);
    bool HasName(Guid id);
}
