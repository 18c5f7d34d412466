/*
 * Registers an external system by id and name, and registers its face provider and settings
 * control factories under that same id.
 */
using Gardalor;
using Gardalor.ExternalSystemSync;
using System;

public interface IExternalSystemRegistry : IService
{
	void RegisterExternalSystem(Guid systemId, string name);
	void RegisterFaceProviderFactory(Guid systemId, Gardalor.ExternalSystemSync.IExternalFaceProviderFactory factory);
	void RegisterSettingsControlFactory(Guid systemId, Gardalor.ExternalSystemSync.IExternalSystemSettingsControlFactory factory);
}
