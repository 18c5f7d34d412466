/*
 * Service holding a list of strings.
 */
using System.Collections.Generic;
using Gardalor;

public interface IStringListService : IService
{
    List<string> Items { get; }
}
