using Gardalor.Config;
using System;
using System.Collections.Generic;

/// <summary>
///     Интерфейс, которому должна удовлетворять команда. Именно с этим типом будут работать клиент и сервер.
/// </summary>
public interface ICommandHandler
{
    /// <summary>
    ///     Идентификатор команды. Используется для того, чтобы понять, по какой команде пришла информация (от клиента на
    ///     сервер, и обратно).
    /// </summary>
    Guid Id { get; }

    /// <summary>
    /// Checked before the command is run.
    /// </summary>
    bool CanExecute { get; }

    /// <summary>
    /// Call after InitCommandProcessor so that the parsed parameters are present.
    /// </summary>
    bool ValidateArguments();

    /// <summary>
    /// Binds the user and parsed parameters to the command.
    /// </summary>
    void InitCommandProcessor(User user, IEnumerable<NameValuePair> parsedParams);

    /// <summary>
    /// Returns the command's result to be sent back to the client.
    /// </summary>
    object Execute(IHasLogger executionContext); // Выполнить команду.
}
