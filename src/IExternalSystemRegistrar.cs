/*
 * Service that registers an external system by id and name, and attaches face provider and
 * settings control factories to a system id.
 */
using Gardalor;
using Gardalor.ExternalSystemSync;
using System;

public interface IExternalSystemRegistrar : IService
{
    void RegisterExternalSystem(Guid systemId, string systemName);
    void RegisterFaceProviderFactory(Guid systemId, IExternalFaceProviderFactory factory);
    void RegisterSettingsControlFactory(Guid systemId, IExternalSystemSettingsControlFactory factory);
}
