using System.Collections.Generic;
using Gardalor;

/// <summary>
/// Resolves registered services by type; T0 is always constrained to IService.
/// </summary>
public interface IServiceLocator
{
    /// <summary>
    /// Returns every registered service of the type, while GetService returns only the first.
    /// </summary>
    IEnumerable<T0> GetServices<T0>()
        where T0 : IService;

    /// <summary> Получить первый зарегистрированный сервис запрошенного типа. </summary>
    /// <typeparam name="T0"> Тип сервиса. </typeparam>
    /// <returns> Сервис указанного типа. </returns>
    T0 GetService<T0>()
        where T0 : IService;
}
