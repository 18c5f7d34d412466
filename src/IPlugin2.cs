using System;
using Gardalor;

public interface IPlugin2 : IService, IDisposable
{
    void Initialize();

    string Name { get; }
}
