using System;
using Gardalor;

/// <summary>
/// Интерфейс служб инфраструктуры системы, которые запускает ServiceManager
/// (ControlCenter). Отличается от IService тем, что имеет Dispose().
/// </summary>
public interface IInfrastructureService : IService, IDisposable
{
    /// <summary>
    /// Activate is the start step, and Dispose comes from IDisposable.
    /// </summary>
    void Activate();

    string Name { get; }
}
