/// <summary>
/// Handlers are registered by type only. Unregister also needs a descriptor.
/// </summary>
public interface IHandlerRegistry
{
    /// <summary>
    /// Зарегистрировать обработчик
    /// </summary>
    void Register<THandler>() where THandler : IHandler;

    /// <summary>
    /// Отменить регистрацию обработчика
    /// </summary>
    void Unregister<THandler>(HandlerDescriptor descriptor) where THandler : IHandler;
}
