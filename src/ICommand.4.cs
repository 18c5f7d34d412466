/*
 * Command contract with an Id and enable flag, an initialization step taking a user and parsed
 * parameters, argument validation, and execution given a logging service.
 */
using System;
using System.Collections.Generic;
using Gardalor.Config;

public interface ICommand
{
    Guid Id { get; }
    bool IsEnabled { get; }
    bool ValidateArguments();
    void InitCommandProcessor(User user, IEnumerable<CommandParameter> parsedParams);
    object Execute(ILoggingService executionContext);
}
