using System;
using System.Collections.Generic;

/// <summary>
/// Items can be added, removed, listed or looked up by time.
/// </summary>
public interface IItemRepository
{
    RepositoryItem Add(RepositoryItem defDescr);

    RepositoryItem Remove(RepositoryItem defDescr);

    RepositoryItem GetByTime(DateTime time);

    IEnumerable<RepositoryItem> GetAll();
}
