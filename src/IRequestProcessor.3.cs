using System;
using Gardalor;

/// <summary> Интерфейс сервиса. </summary>
public interface IRequestProcessor : IDisposable
{
    /// <summary> Наименование сервиса. </summary>
    string Key { get; }

    /// <summary>
    /// The logger is settable so the host can assign it after the processor is created.
    /// </summary>
    IMcLogger Logger { get; set; }

    /// <summary> Обрабатывает запрос к провайдеру. </summary>
    void ProcessRequest(Request request);

    /// <summary> Проверяет корректность запроса. </summary>
    Exception ValidateRequest(Request request);

    /// <summary> Обрабатывает входные параметры. </summary>
    void SetParameters(DispatchOptions parameters);

    /// <summary> Устанавливает управляющий объект. </summary>
    void SetAntiFlooder(AntiFlooder antiFlooder);
}
