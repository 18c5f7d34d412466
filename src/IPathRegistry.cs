/*
 * Service that records paths through AddPath and checks a path through Exists.
 */
using Gardalor;

public interface IPathRegistry : IService
{
    void AddPath(string path);
    bool Exists(string path);
}
