/*
 * A service that exposes the path of a data directory as a string.
 */
using Gardalor;

public interface IDataDirectory : IService
{
    string DataPath { get; }
}
