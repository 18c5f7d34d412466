/*
 * Command contract: InitCommandProcessor supplies a user and parsed parameters, ValidateArguments
 * checks them, and Execute runs with a logged-service context.
 */
using System;
using System.Collections.Generic;
using Gardalor.Config;

public interface IServerCommand
{
    Guid Id { get; }
    bool IsExclusive { get; }
    bool ValidateArguments();
    void InitCommandProcessor(User user, IEnumerable<ParsedParameter> parsedParams);
    object Execute(ILoggedService executionContext);
}
