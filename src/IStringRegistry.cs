/*
 * Service that records strings and reports whether a given one was registered.
 */
using Gardalor;

public interface IStringRegistry : IService
{
    void Register(string value);

    bool IsRegistered(string value);
}
