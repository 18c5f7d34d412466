using System;
using System.Collections.Generic;

/// <summary>
/// Defines a collection of search result items that can be added, removed, looked up by time and
/// enumerated.
/// </summary>
public interface IItemCollection
{
    SearchResultItem Add(SearchResultItem item);

    SearchResultItem Remove(SearchResultItem item);

    SearchResultItem FindByTime(DateTime time);

    IEnumerable<SearchResultItem> GetAll();
}
