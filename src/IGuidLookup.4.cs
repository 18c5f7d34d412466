/*
 * Contract that maps a Guid to a name and tests whether a Guid is known.
 */
using System;

public interface IGuidLookup
{
	string GetName(Guid id);
	bool Contains(Guid id);
}
