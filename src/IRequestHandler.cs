using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Config;

/// <summary>
/// Интерфейс процессора команд с поддержкой множества параметров у команды
/// </summary>
public interface IRequestHandler
{
    /// <summary>
    /// Идентификатор процессора команд
    /// </summary>
    Guid Id { get; }

    /// <summary>
    /// Признак асинхронной обработки команды
    /// </summary>
    bool IsAsync { get; }

    /// <summary>
    /// Проверить корректность набора параметров команды
    /// </summary>
    bool ValidateArguments();

    /// <summary>
    /// Инициализировать процессор с текущей сессией авторизированного пользователя
    /// </summary>
    void InitCommandProcessor(User user, IEnumerable<CommandParam> parsedParams);

    /// <summary>
    /// Выполнить
    /// </summary>
    object Execute(IChannelController executionContext);
}
