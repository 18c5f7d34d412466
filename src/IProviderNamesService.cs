/*
 * Service exposing a list of provider names as strings.
 */
using System.Collections.Generic;
using Gardalor;

public interface IProviderNamesService : IService
{
    List<string> Names { get; }
}
