/*
 * Maps a Guid to a name and reports whether that Guid is known.
 */
using System;

public interface INameResolver
{
    string GetName(Guid id);

    bool IsKnown(Guid id);
}
