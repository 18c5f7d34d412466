/*
 * Looks up a name by Guid and reports whether an id exists.
 */
using System;

public interface IGuidLookup
{
	string GetNameById(Guid id);

	bool ExistsById(Guid id);
}
