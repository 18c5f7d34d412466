/*
 * Command processor that takes a user and parsed parameters at initialization, validates its
 * arguments, and executes with a logger provider, returning an object.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Config;

public interface ICommandProcessor
{
    bool ValidateArguments();
    void InitCommandProcessor(User user,
        IEnumerable<CommandParam> parsedParams);

    Guid Id { get; }
    bool IsSystemCommand { get; }
    object Execute(ILoggerProvider executionContext);
}
