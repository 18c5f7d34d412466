/*
 * A command with an id and an async flag that can validate its arguments, be initialised with a
 * user and parsed parameters, and execute with a logger holder, returning an untyped object.
 */
#region

using System;
using System.Collections.Generic;
using Gardalor.Config;

#endregion

public interface ICommand
{
    Guid Id { get; }
    bool IsAsync { get; }

    bool ValidateArguments();

    void InitCommandProcessor(User user, IEnumerable<CommandParameter> parsedParams);

    object Execute(ILoggerHolder executionContext);
}
