/*
 * Server command with an id and an async flag. It is initialized with a user and parsed
 * parameters, validated, then executed with a logging context.
 */
using System;
using System.Collections.Generic;

using Gardalor.Config;

public interface IServerCommand
{
	Guid Id
	{
		get;
	}

	bool IsAsync
	{
		get;
	}

	bool ValidateArguments();

	void InitCommandProcessor(User user, IEnumerable<NameValuePair> parsedParams);

	object Execute(IHasLogger executionContext);
}
