/// <summary>
/// Event bus keyed by SetupStep types: subscribe to a step, or publish one together with an
/// assembly registration.
/// </summary>
public interface IEventBus
{
    void Subscribe<TStep>() where TStep : SetupStep;
    void Publish<TStep>(IGardalorAssembly registration) where TStep : SetupStep;
}
