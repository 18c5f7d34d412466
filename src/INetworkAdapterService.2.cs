using System;
using System.Collections.Generic;
using Gardalor;

/// <summary>
/// Интерфейс выполнения основных действий для сетевых адаптеров
/// </summary>
public interface INetworkAdapterService {
    /// <summary>
    /// Загрузить данные о доступных адаптерах
    /// </summary>
    List<NetworkAdapterInfo> GetAdapters();

    /// <param name="check">Данные о сетевом адаптере</param>
    Exception ValidateAdapter(NetworkAdapterInfo check);
}
