/*
 * Service that exposes a single version value.
 */
using System;

using Gardalor;

public interface IVersionProvider : IService
{
	Version Version
	{
		get;
	}
}
