/*
 * Exposes a registered device pack's Version as a service.
 */
using System;

using Gardalor;

public interface IDevicePackRegistration : IService
{
	Version Version { get; }
}
