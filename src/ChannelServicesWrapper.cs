/*
 * Declares a command that has an id and an enabled flag, validates its arguments, is set up from a
 * user and parsed parameters, and returns an untyped result when executed. It also declares a
 * holder for a settable user.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Config = Gardalor.Config;
using RealTimeFrameProviding = Gardalor.RealTimeFrameProviding;

public interface ICommand
{
    Guid Id { get; }

    bool IsEnabled { get; }

    bool ValidateArguments();
    void InitCommandProcessor(Config.User user, IEnumerable<CommandParameter> parsedParams);
    object Execute(ILoggingService executionContext);
}

public interface IUserContext
{
    Config.User User { get; set; }
}

