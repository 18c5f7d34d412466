using Gardalor;
using Gardalor.ClientServer.Messenger;
using Gardalor.ClientServer.RemoteClientControl;
using Gardalor.Config;
using System;
using System.Collections.Generic;

public interface IClientProcessorExecContext : IService, ILoggerHolder {
    /// <summary>
    /// Both button states are sent with every position update.
    /// </summary>
    void SetMouse(int x, int y, bool isLeftMouseButtonPressed, bool isRightMouseButtonPressed);
    void SetMessageOnMonitor(string message);

    /// <summary>
    /// Clearing is separate from SetGrid and RemoveViewer.
    /// </summary>
    void ClearMonitoringGrid();

    /// <summary>
    /// Grid names as strings.
    /// </summary>
    List<string> GetAvailableGrids();

    /// <summary>
    /// Получить информацию о текущей сетке
    /// </summary>
    GridInfo GetMonitoringGridInfo();

    /// <summary>
    /// Установить сетку
    /// </summary>
    /// <param name="gridInfo">Данные сетки</param>
    void SetMonitoringGridInfo(GridInfo gridInfo);

    /// <summary>
    /// Получить информацию о мониторе
    /// </summary>
    /// <returns>Объект класса запроса</returns>
    ClientMonitorInfo GetClientMonitorInfo();

    /// <summary>
    /// Установить шаблон
    /// </summary>
    void SetGrid(GridTypes gridType);

    /// <summary>
    /// Установить текущий профиль
    /// </summary>
    /// <param name="profileId">Id профиля</param>
    void SetProfile(Guid profileId);

    /// <summary>
    /// Установить LiveViewer
    /// </summary>
    /// <param name="cellNumber">Номер окна</param>
    /// <param name="channelId">Id канала</param>
    void SetRealtimeViewer(int cellNumber, Guid channelId);

    /// <summary>
    /// Установить ArchiveViewer
    /// </summary>
    /// <param name="cellNumber">Номер окна</param>
    /// <param name="channelId">Id канала</param>
    /// <param name="startTime">дата и время</param>
    /// <param name="speed">Скорость</param>
    /// <param name="autoStartPlaying">Автоматический старт воспроизведения</param>
    void SetArchiveViewer(int cellNumber, Guid channelId, DateTime? startTime, double speed, bool autoStartPlaying);

    /// <summary>
    /// Отпустить управление над окном
    /// </summary>
    /// <param name="cellNumber">Номер окна</param>
    void RemoveViewer(int cellNumber);

    /// <summary>
    /// Добавляет сообщение на сервер для отправки пользователя/-ям
    /// </summary>
    /// <param name="message">Сообщение</param>
    void AddNewMessageToMessenger(Message message);

    /// <summary>
    /// Помечает сообщение, как прочтённые на сервере
    /// </summary>
    /// <param name="messageId">Id сообщения, прочитанного получателем</param>
    /// <param name="receiverId">Id пользователя-получателя</param>
    void ConfirmMessageInMessenger(Guid messageId, Guid receiverId);

    /// <summary>
    /// Установить значение режима "Привратника"
    /// </summary>
    /// <param name="channelId">ID камеры</param>
    /// <param name="isGuardianEnabled">Статус "Привратника"</param>
    void SetGuardianMode(Guid channelId, bool isGuardianEnabled);
}
