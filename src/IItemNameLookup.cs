/*
 * Resolves item names by id and checks whether an id exists.
 */
using System;

public interface IItemNameLookup
{
    string GetNameById(Guid id);
    bool ExistsById(Guid id);
}
