using System.Collections.Generic;
using Gardalor;

/// <summary>
/// Resolves registered services by type; T is always constrained to IService.
/// </summary>
public interface IServiceLocator
{
    /// <summary>
    /// Returns every registered service of the type, while GetService returns only the first.
    /// </summary>
    IEnumerable<T> GetServices<T>()
        where T : IService;

    /// <summary> Получить первый зарегистрированный сервис запрошенного типа. </summary>
    /// <typeparam name="T"> Тип сервиса. </typeparam>
    /// <returns> Сервис указанного типа. </returns>
    T GetService<T>()
        where T : IService;
}
