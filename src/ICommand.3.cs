/*
 * Command identified by a Guid; InitCommandProcessor takes a user and parsed parameters,
 * ValidateArguments checks the arguments, and Execute returns an object.
 */
using System;
using System.Collections.Generic;

public interface ICommand
{
    Guid Id { get; }
    bool IsAvailable { get; }
    bool ValidateArguments();
    void InitCommandProcessor(Gardalor.Config.User user, IEnumerable<CommandParameter> parsedParams);
    object Execute(ILoggerHolder executionContext);
}
