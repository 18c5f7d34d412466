/*
 * A command is given a user and parsed name-value parameters, checked by ValidateArguments and run
 * by Execute.
 */
using System;
using System.Collections.Generic;
using Gardalor.Config;

public interface ICommand
{
    Guid Id { get; }

    bool RequiresAuthentication { get; }

    bool ValidateArguments();
    void InitCommandProcessor(User user, IEnumerable<NameValuePair> parsedParams);
    object Execute(ILoggerHolder executionContext);
}
