/*
 * Resolves a Guid to a display name and reports whether that Guid is known.
 */
using System;

public interface IGuidLookup
{
    string GetDisplayName(Guid id);
    bool IsKnown(Guid id);
}
