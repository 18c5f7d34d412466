/*
 * Maps a Guid to a name and tests whether that id exists.
 */
using System;

public interface IGuidLookup
{
    string GetName(Guid id);
    bool Exists(Guid id);
}
