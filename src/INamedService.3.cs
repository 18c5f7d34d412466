/*
 * A service that adds only a display label string to IService.
 */
using System.Security.Cryptography;
using Gardalor;
using Gardalor.Archiving.InteractiveSearch;

public interface INamedService : IService
{
    string DisplayLabel { get; }
}
